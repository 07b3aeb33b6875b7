// Stand-in for UnityEngine.ParticleSystem: keeps its settings and play state, emits no particles (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_playing;
        bool m_paused;
        float m_time;
        float m_lastSync;
        public float playbackSpeed { get; set; } = 1.0f;
        public bool loop { get; set; } = true;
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

        public bool isPlaying
        {
            get
            {
                Sync();
                return m_playing && !m_paused;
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

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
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
