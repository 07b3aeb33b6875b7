// Stand-in for UnityEngine.AudioSource: keeps its settings and play state, makes no sound (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_playing;
        bool m_paused;
        float m_startTime;
        float m_pausedAt;
        float m_volume = 1.0f;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1.0f;
        public bool loop { get; set; }
        public bool ignoreListenerVolume { get; set; }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = Mathf.Clamp01(value); }
        }

        static float Now
        {
            get { return Time.realtimeSinceStartup; }
        }

        float Elapsed
        {
            get { return ((m_paused ? m_pausedAt : Now) - m_startTime) * Mathf.Abs(pitch); }
        }

        float ClipLength
        {
            get { return clip != null ? clip.length : 0.0f; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused || clip == null)
                {
                    return false;
                }
                // Unity reports real playback; here a non-looping clip ends once real time since
                // start, scaled by pitch, passes its length.
                if (!loop && Elapsed > ClipLength)
                {
                    m_playing = false;
                    return false;
                }
                return true;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (m_playing && m_paused)
            {
                m_startTime += Now - m_pausedAt;
                m_paused = false;
                return;
            }
            m_playing = true;
            m_paused = false;
            m_startTime = Now;
        }

        public void Play(ulong delay)
        {
            PlayDelayed(delay / 44100.0f);
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null)
            {
                return;
            }
            m_playing = true;
            m_paused = false;
            m_startTime = Now + delay;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1.0f);
        }

        /// <summary>
        /// Plays nothing and changes no state, unlike Unity, which plays the clip once at this
        /// volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }
    }
}
