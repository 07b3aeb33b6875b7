// Stand-in for UnityEngine.BoxCollider (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        void WorldBox(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            center = t.TransformPoint(m_center);
            rotation = t.rotation;
            half = new Vector3(Mathf.Abs(m_size.x * scale.x), Mathf.Abs(m_size.y * scale.y), Mathf.Abs(m_size.z * scale.z)) * 0.5f;
        }

        internal override void WorldExtents(out Vector3 center, out Vector3 extents)
        {
            Quaternion rotation;
            Vector3 half;
            WorldBox(out center, out rotation, out half);
            Vector3 ax = rotation * new Vector3(half.x, 0.0f, 0.0f);
            Vector3 ay = rotation * new Vector3(0.0f, half.y, 0.0f);
            Vector3 az = rotation * new Vector3(0.0f, 0.0f, half.z);
            extents = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0.0f;
            normal = Vector3.zero;
            Vector3 center;
            Quaternion rotation;
            Vector3 half;
            WorldBox(out center, out rotation, out half);
            Quaternion inverse = Quaternion.Inverse(rotation);
            Vector3 o = inverse * (origin - center);
            Vector3 d = inverse * direction;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int axis = -1;
            float sign = 0.0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (Mathf.Abs(o[i]) > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                float tn = Mathf.Min(t1, t2);
                float tf = Mathf.Max(t1, t2);
                if (tn > tNear)
                {
                    tNear = tn;
                    axis = i;
                    sign = d[i] > 0.0f ? -1.0f : 1.0f;
                }
                tFar = Mathf.Min(tFar, tf);
                if (tNear > tFar)
                {
                    return false;
                }
            }
            if (axis < 0 || tNear < 0.0f)
            {
                return false;
            }
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = sign;
            distance = tNear;
            normal = rotation * localNormal;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 point, float radius)
        {
            Vector3 center;
            Quaternion rotation;
            Vector3 half;
            WorldBox(out center, out rotation, out half);
            Vector3 local = Quaternion.Inverse(rotation) * (point - center);
            Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return (local - closest).sqrMagnitude <= radius * radius;
        }
    }
}
