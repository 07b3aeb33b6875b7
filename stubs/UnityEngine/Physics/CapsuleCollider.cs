// Stand-in for UnityEngine.CapsuleCollider (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Unlike Unity's CapsuleCollider, this stub has no center, radius, height or direction
        /// property, so these fields keep their starting values.
        /// </summary>
        Vector3 m_center = Vector3.zero;
        float m_radius = 0.5f;
        float m_height = 2.0f;
        int m_direction = 1;

        void WorldSegment(out Vector3 a, out Vector3 b, out float radius)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            int axis = Mathf.Clamp(m_direction, 0, 2);
            float along = Mathf.Abs(scale[axis]);
            float across = MaxAbs(scale[(axis + 1) % 3], scale[(axis + 2) % 3]);
            radius = Mathf.Abs(m_radius) * across;
            float halfSegment = Mathf.Max(Mathf.Abs(m_height) * along * 0.5f - radius, 0.0f);
            Vector3 unit = Vector3.zero;
            unit[axis] = 1.0f;
            Vector3 worldAxis = t.rotation * unit;
            Vector3 center = t.TransformPoint(m_center);
            a = center - worldAxis * halfSegment;
            b = center + worldAxis * halfSegment;
        }

        internal override void WorldExtents(out Vector3 center, out Vector3 extents)
        {
            Vector3 a;
            Vector3 b;
            float radius;
            WorldSegment(out a, out b, out radius);
            center = (a + b) * 0.5f;
            Vector3 half = (b - a) * 0.5f;
            extents = new Vector3(Mathf.Abs(half.x) + radius, Mathf.Abs(half.y) + radius, Mathf.Abs(half.z) + radius);
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0.0f;
            normal = Vector3.zero;
            Vector3 a;
            Vector3 b;
            float radius;
            WorldSegment(out a, out b, out radius);
            if ((origin - ClosestOnSegment(origin, a, b)).sqrMagnitude <= radius * radius)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            float t;
            if (RaySphere(origin, direction, a, radius, out t))
            {
                best = t;
            }
            if (RaySphere(origin, direction, b, radius, out t) && t < best)
            {
                best = t;
            }
            Vector3 ab = b - a;
            float length = ab.magnitude;
            if (length > 0.0f)
            {
                Vector3 axis = ab / length;
                Vector3 m = origin - a;
                Vector3 dPerp = direction - axis * Vector3.Dot(direction, axis);
                Vector3 mPerp = m - axis * Vector3.Dot(m, axis);
                float qa = Vector3.Dot(dPerp, dPerp);
                float qb = Vector3.Dot(mPerp, dPerp);
                float qc = Vector3.Dot(mPerp, mPerp) - radius * radius;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0.0f)
                {
                    t = (-qb - Mathf.Sqrt(disc)) / qa;
                    float s = Vector3.Dot(m + direction * t, axis);
                    if (t >= 0.0f && s >= 0.0f && s <= length && t < best)
                    {
                        best = t;
                    }
                }
            }
            if (float.IsPositiveInfinity(best))
            {
                return false;
            }
            Vector3 point = origin + direction * best;
            distance = best;
            normal = (point - ClosestOnSegment(point, a, b)).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 point, float radius)
        {
            Vector3 a;
            Vector3 b;
            float own;
            WorldSegment(out a, out b, out own);
            float reach = own + radius;
            return (point - ClosestOnSegment(point, a, b)).sqrMagnitude <= reach * reach;
        }
    }
}
