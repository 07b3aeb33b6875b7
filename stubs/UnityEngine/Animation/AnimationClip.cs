// Stand-in for UnityEngine.AnimationClip: a named clip with a length and no curves (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip()
        {
        }

        /// <summary>Seconds the clip lasts; the host may set it, a blank placeholder lasts 0 seconds.</summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
    }
}
