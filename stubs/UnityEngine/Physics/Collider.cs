// Stand-in for UnityEngine.Collider (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_enabled = true;
        PhysicMaterial m_sharedMaterial;
        PhysicMaterial m_instanceMaterial;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return m_gameObject != null ? (Rigidbody)m_gameObject.GetComponentInParent(typeof(Rigidbody)) : null; }
        }

        public PhysicMaterial material
        {
            get
            {
                if (m_instanceMaterial == null)
                {
                    m_instanceMaterial = m_sharedMaterial != null ? m_sharedMaterial.Instantiated() : new PhysicMaterial("Default (Instance)");
                    m_sharedMaterial = m_instanceMaterial;
                }
                return m_instanceMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_instanceMaterial = value;
            }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 center;
                Vector3 extents;
                // Unity gives an empty box for a disabled collider or an inactive object, but this
                // stub computes the extents whatever enabled or activeInHierarchy say.
                WorldExtents(out center, out extents);
                return new Bounds(center, extents * 2.0f);
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (!IsLive)
            {
                return false;
            }
            return Physics.RayHit(this, ray.origin, ray.direction, distance, out hitInfo);
        }

        internal bool IsLive
        {
            get { return !m_destroyed && m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }

        internal virtual void WorldExtents(out Vector3 center, out Vector3 extents)
        {
            center = transform.position;
            extents = Vector3.zero;
        }

        internal virtual bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0.0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual bool OverlapsSphere(Vector3 center, float radius)
        {
            return false;
        }

        internal static float MaxAbs(float a, float b)
        {
            return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
        }

        internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
        {
            distance = 0.0f;
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, direction);
            float c = Vector3.Dot(m, m) - radius * radius;
            if (c <= 0.0f || b > 0.0f)
            {
                return false;
            }
            float disc = b * b - c;
            if (disc < 0.0f)
            {
                return false;
            }
            distance = -b - Mathf.Sqrt(disc);
            return distance >= 0.0f;
        }

        internal static Vector3 ClosestOnSegment(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 <= 0.0f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / len2);
            return a + ab * t;
        }
    }
}
