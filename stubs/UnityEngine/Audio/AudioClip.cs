// Stand-in for UnityEngine.AudioClip (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip()
        {
        }

        /// <summary>Seconds the clip lasts; the host may set it, a blank placeholder lasts 0 seconds.</summary>
        public float length { get; set; }
    }
}
