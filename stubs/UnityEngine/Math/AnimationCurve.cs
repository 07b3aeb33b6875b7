// Stand-in for UnityEngine.AnimationCurve (Unity engine replacement for running the game outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();
        /// <summary>
        /// Nothing in this stub can change either wrap mode, so both stay ClampForever and the Loop
        /// and PingPong branches in WrapTime are never taken; Unity lets callers set preWrapMode
        /// and postWrapMode.
        /// </summary>
        private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        private void SetKeys(Keyframe[] keys)
        {
            m_Keys.Clear();
            if (keys != null)
            {
                m_Keys.AddRange(keys);
            }
            m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0F;
            }
            if (count == 1)
            {
                return m_Keys[0].value;
            }
            float start = m_Keys[0].time;
            float end = m_Keys[count - 1].time;
            float span = end - start;
            if (time < start)
            {
                time = WrapTime(time, start, span, m_PreWrapMode);
            }
            else if (time > end)
            {
                time = WrapTime(time, start, span, m_PostWrapMode);
            }
            if (time <= start)
            {
                return m_Keys[0].value;
            }
            if (time >= end)
            {
                return m_Keys[count - 1].value;
            }
            int hi = 1;
            while (hi < count - 1 && m_Keys[hi].time < time)
            {
                hi++;
            }
            return Interpolate(m_Keys[hi - 1], m_Keys[hi], time);
        }

        private static float WrapTime(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0F)
            {
                return start;
            }
            switch (mode)
            {
                case WrapMode.Loop:
                    return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong:
                    return start + Mathf.PingPong(time - start, span);
                default:
                    return time;
            }
        }

        private static float Interpolate(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0F)
            {
                return k0.value;
            }
            float m0 = k0.outTangent;
            float m1 = k1.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            m0 *= dt;
            m1 *= dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float a = 2F * t3 - 3F * t2 + 1F;
            float b = t3 - 2F * t2 + t;
            float c = t3 - t2;
            float d = -2F * t3 + 3F * t2;
            return a * k0.value + b * m0 + c * m1 + d * k1.value;
        }

        public override bool Equals(object o)
        {
            return Equals(o as AnimationCurve);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (m_Keys.Count != other.m_Keys.Count || m_PreWrapMode != other.m_PreWrapMode || m_PostWrapMode != other.m_PostWrapMode)
            {
                return false;
            }
            for (int i = 0; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i];
                Keyframe b = other.m_Keys[i];
                if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent)
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            for (int i = 0; i < m_Keys.Count; i++)
            {
                hash = hash * 31 + m_Keys[i].time.GetHashCode();
                hash = hash * 31 + m_Keys[i].value.GetHashCode();
            }
            return hash;
        }
    }
}
