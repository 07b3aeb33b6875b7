// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public struct ContactPoint
    {
        Vector3 m_point;
        Vector3 m_normal;
        /// <summary>
        /// Both colliders are stored, but unlike Unity's ContactPoint, no thisCollider or
        /// otherCollider property reads them back.
        /// </summary>
        Collider m_thisCollider;
        Collider m_otherCollider;

        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            m_point = point;
            m_normal = normal;
            m_thisCollider = thisCollider;
            m_otherCollider = otherCollider;
        }

        public Vector3 point
        {
            get { return m_point; }
        }

        public Vector3 normal
        {
            get { return m_normal; }
        }
    }

    public class Collision
    {
        Collider m_collider;
        /// <summary>
        /// Unlike Unity's Collision, no property here reads the relative velocity back.
        /// </summary>
        Vector3 m_relativeVelocity;
        ContactPoint[] m_contacts;

        public Collision()
        {
            m_contacts = new ContactPoint[0];
        }

        /// <summary>A collision with the given collider, as the host reports it to OnCollisionEnter.</summary>
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            m_collider = collider;
            m_relativeVelocity = relativeVelocity;
            m_contacts = contacts ?? new ContactPoint[0];
        }

        public Rigidbody rigidbody
        {
            get { return m_collider != null ? m_collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return m_collider != null ? m_collider.transform : null;
            }
        }

        public GameObject gameObject
        {
            get
            {
                Transform t = transform;
                return t != null ? t.gameObject : null;
            }
        }

        public ContactPoint[] contacts
        {
            get { return m_contacts; }
        }
    }
}
