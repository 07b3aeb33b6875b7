// Stand-in for UnityEngine.ParticleSystem: keeps its settings and play state and counts the particles that it emits at
// Unity's default rate, each living its start lifetime; draws nothing (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        const float c_fEmissionRate = 10.0f;

        bool m_started;
        bool m_playing;
        bool m_paused;
        float m_time;
        float m_clearedAt = -1.0f;
        float m_lastSync;
        public float playbackSpeed { get; set; } = 1.0f;
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5.0f;
        public float startLifetime { get; set; } = 5.0f;

        // the particles emitted at each 1/rate seconds since it played, up to its duration unless it loops, not yet
        // past their lifetime nor cleared
        public int particleCount
        {
            get
            {
                Sync();
                if (!m_started)
                {
                    return 0;
                }
                // Unlike Unity, which simulates each particle and caps the count at its maximum
                // particles, the count comes from time alone. For example, with lifetime 5, no
                // clear, loop off and duration 5, at m_time 7 first = floor(2 * 10) + 1 = 21 and
                // last = min(70, 50 - 1) = 49, giving 29.
                int first = Mathf.Max(0, Mathf.FloorToInt(Mathf.Max(m_time - startLifetime, m_clearedAt) * c_fEmissionRate) + 1);
                int last = Mathf.FloorToInt(m_time * c_fEmissionRate);
                if (!loop)
                {
                    last = Mathf.Min(last, Mathf.CeilToInt(duration * c_fEmissionRate) - 1);
                }
                return Mathf.Max(0, last - first + 1);
            }
        }

        void Sync()
        {
            float now = Time.time;
            float dt = now - m_lastSync;
            m_lastSync = now;
            if (dt > 0.0f && m_started && !m_paused)
            {
                Advance(dt);
            }
        }

        void Advance(float dt)
        {
            m_time += dt * playbackSpeed;
            if (!loop && m_time >= duration)
            {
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

        public bool IsAlive()
        {
            return isPlaying || particleCount > 0;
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
                    ps.m_clearedAt = -1.0f;
                }
                ps.m_started = true;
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
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                ps.m_clearedAt = ps.m_time;
            }
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                if (restart)
                {
                    ps.m_time = 0.0f;
                    ps.m_clearedAt = -1.0f;
                }
                ps.m_started = true;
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
