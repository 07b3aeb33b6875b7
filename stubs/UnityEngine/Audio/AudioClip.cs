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

        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;

        public int samples
        {
            get { return (int)(length * frequency); }
        }

        public bool isReadyToPlay
        {
            get { return true; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0.0f;
            return clip;
        }
    }
}
