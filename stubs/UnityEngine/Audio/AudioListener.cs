// Stand-in for UnityEngine.AudioListener (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static float s_volume = 1.0f;

        public static float volume
        {
            get { return s_volume; }
            set { s_volume = Mathf.Clamp01(value); }
        }
    }
}
