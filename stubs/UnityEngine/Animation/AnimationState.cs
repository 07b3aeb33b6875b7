// Stand-in for UnityEngine.AnimationState and TrackedReference: a clip's play state whose time runs with the game clock (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }

    public class TrackedReference
    {
        internal virtual bool Exists
        {
            get { return true; }
        }

        public static implicit operator bool(TrackedReference exists)
        {
            return !ReferenceEquals(exists, null) && exists.Exists;
        }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_owner;
        internal AnimationClip m_clip;
        internal string m_name;
        internal bool m_enabled;
        internal float m_time;
        internal float m_speed = 1.0f;
        internal float m_weight;
        internal int m_layer;
        internal WrapMode m_wrapMode;
        internal AnimationBlendMode m_blendMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_owner = owner;
            m_clip = clip;
            m_name = name;
            m_wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.m_wrapMode;
        }

        internal AnimationState CopyFor(Animation owner)
        {
            AnimationState copy = new AnimationState(owner, m_clip, m_name);
            copy.m_speed = m_speed;
            copy.m_weight = m_weight;
            copy.m_layer = m_layer;
            copy.m_wrapMode = m_wrapMode;
            copy.m_blendMode = m_blendMode;
            return copy;
        }

        internal override bool Exists
        {
            get { return m_owner != null; }
        }

        void Sync()
        {
            if (m_owner != null)
            {
                m_owner.Sync();
            }
        }

        internal void Advance(float dt)
        {
            m_time += dt * m_speed;
            WrapMode mode = m_wrapMode;
            if (mode == WrapMode.Default || mode == WrapMode.Once)
            {
                float len = length;
                if ((m_speed >= 0.0f && m_time >= len) || (m_speed < 0.0f && m_time <= 0.0f))
                {
                    m_enabled = false;
                    m_time = 0.0f;
                }
            }
        }

        public bool enabled
        {
            get
            {
                Sync();
                return m_enabled;
            }
            set
            {
                Sync();
                m_enabled = value;
            }
        }

        public float time
        {
            get
            {
                Sync();
                return m_time;
            }
            set
            {
                Sync();
                m_time = value;
            }
        }

        public float normalizedTime
        {
            get
            {
                Sync();
                float len = length;
                return len > 0.0f ? m_time / len : 0.0f;
            }
            set
            {
                Sync();
                m_time = value * length;
            }
        }

        public float speed
        {
            get
            {
                Sync();
                return m_speed;
            }
            set
            {
                Sync();
                m_speed = value;
            }
        }

        public float weight
        {
            get
            {
                Sync();
                return m_weight;
            }
            set
            {
                Sync();
                m_weight = value;
            }
        }

        public float length
        {
            get { return m_clip != null ? m_clip.length : 0.0f; }
        }

        public AnimationClip clip
        {
            get { return m_clip; }
        }

        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public AnimationBlendMode blendMode
        {
            get { return m_blendMode; }
            set { m_blendMode = value; }
        }
    }
}
