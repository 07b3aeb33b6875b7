// Stand-in for UnityEngine.AnimationCurve (Unity engine replacement for running the game outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();
        private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { SetKeys(value); }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        public int length
        {
            get { return m_Keys.Count; }
        }

        public WrapMode preWrapMode
        {
            get { return m_PreWrapMode; }
            set { m_PreWrapMode = value; }
        }

        public WrapMode postWrapMode
        {
            get { return m_PostWrapMode; }
            set { m_PostWrapMode = value; }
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

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                SmoothTangents(index, 0F);
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time)
            {
                index++;
            }
            if (index < m_Keys.Count && m_Keys[index].time == key.time)
            {
                return -1;
            }
            m_Keys.Insert(index, key);
            return index;
        }

        public int MoveKey(int index, Keyframe key)
        {
            m_Keys.RemoveAt(index);
            int newIndex = AddKey(key);
            if (newIndex < 0)
            {
                m_Keys.Insert(index, key);
                return index;
            }
            return newIndex;
        }

        public void RemoveKey(int index)
        {
            m_Keys.RemoveAt(index);
        }

        public void SmoothTangents(int index, float weight)
        {
            int count = m_Keys.Count;
            if (index < 0 || index >= count || count < 2)
            {
                return;
            }
            Keyframe key = m_Keys[index];
            float slope;
            if (index == 0)
            {
                slope = Slope(key, m_Keys[1]);
            }
            else if (index == count - 1)
            {
                slope = Slope(m_Keys[index - 1], key);
            }
            else
            {
                float m1 = Slope(m_Keys[index - 1], key);
                float m2 = Slope(key, m_Keys[index + 1]);
                slope = (1F + weight) * 0.5F * m1 + (1F - weight) * 0.5F * m2;
            }
            key.inTangent = slope;
            key.outTangent = slope;
            m_Keys[index] = key;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            if (Math.Abs(dx) < 1e-12F)
            {
                return 0F;
            }
            return (b.value - a.value) / dx;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0.0F, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0.0F));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0.0F, 0.0F),
                new Keyframe(timeEnd, valueEnd, 0.0F, 0.0F));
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
