// Stand-in for UnityEngine.ParticleSystem: keeps its settings and play state, emits no particles (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_playing;
        bool m_paused;
        float m_time;
        float m_lastSync;

        public float emissionRate { get; set; } = 10.0f;
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1.0f;
        public float playbackSpeed { get; set; } = 1.0f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5.0f;

        public int particleCount
        {
            get { return 0; }
        }

        void Sync()
        {
            float now = Time.time;
            float dt = now - m_lastSync;
            m_lastSync = now;
            if (dt > 0.0f && m_playing && !m_paused)
            {
                Advance(dt);
            }
        }

        void Advance(float dt)
        {
            m_time += dt * playbackSpeed;
            if (!loop && m_time >= duration)
            {
                m_time = duration;
                m_playing = false;
            }
        }

        public float time
        {
            get
            {
                Sync();
                return loop && duration > 0.0f ? m_time % duration : Mathf.Min(m_time, duration);
            }
            set
            {
                Sync();
                m_time = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                return m_playing && !m_paused;
            }
        }

        public bool isPaused
        {
            get
            {
                Sync();
                return m_playing && m_paused;
            }
        }

        public bool isStopped
        {
            get
            {
                Sync();
                return !m_playing;
            }
        }

        ParticleSystem[] Targets(bool withChildren)
        {
            if (withChildren && gameObject != null)
            {
                return gameObject.GetComponentsInChildren<ParticleSystem>(true);
            }
            return new ParticleSystem[] { this };
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                if (!ps.m_playing)
                {
                    ps.m_time = 0.0f;
                }
                ps.m_playing = true;
                ps.m_paused = false;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                ps.m_playing = false;
                ps.m_paused = false;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                ps.m_playing = true;
                ps.m_paused = true;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
        }

        public void Simulate(float t)
        {
            Simulate(t, true, true);
        }

        public void Simulate(float t, bool withChildren)
        {
            Simulate(t, withChildren, true);
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                if (restart)
                {
                    ps.m_time = 0.0f;
                }
                ps.m_playing = true;
                ps.m_paused = false;
                ps.Advance(t);
                if (ps.m_playing)
                {
                    ps.m_paused = true;
                }
            }
        }
    }
}
