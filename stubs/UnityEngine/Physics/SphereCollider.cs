// Stand-in for UnityEngine.SphereCollider (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        /// <summary>
        /// No center property is offered, so the sphere always sits on its transform's origin,
        /// unlike Unity, where SphereCollider.center moves it.
        /// </summary>
        Vector3 m_center = Vector3.zero;
        float m_radius = 0.5f;

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        void WorldSphere(out Vector3 center, out float radius)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            center = t.TransformPoint(m_center);
            radius = Mathf.Abs(m_radius) * Mathf.Max(MaxAbs(scale.x, scale.y), Mathf.Abs(scale.z));
        }

        internal override void WorldExtents(out Vector3 center, out Vector3 extents)
        {
            float radius;
            WorldSphere(out center, out radius);
            extents = new Vector3(radius, radius, radius);
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 center;
            float radius;
            WorldSphere(out center, out radius);
            if (!RaySphere(origin, direction, center, radius, out distance))
            {
                return false;
            }
            normal = (origin + direction * distance - center).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 point, float radius)
        {
            Vector3 center;
            float own;
            WorldSphere(out center, out own);
            float reach = own + radius;
            return (point - center).sqrMagnitude <= reach * reach;
        }
    }
}
