// Stand-in for UnityEngine.Plane (Unity engine replacement for running the game outside Unity).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public override string ToString()
        {
            return ToString("F1");
        }

        public string ToString(string format)
        {
            return string.Format("(normal:({0}, {1}, {2}), distance:{3})", Mathf.FormatFloat(m_Normal.x, format), Mathf.FormatFloat(m_Normal.y, format), Mathf.FormatFloat(m_Normal.z, format), Mathf.FormatFloat(m_Distance, format));
        }
    }
}
