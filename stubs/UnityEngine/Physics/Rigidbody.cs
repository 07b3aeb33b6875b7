// Stand-in for UnityEngine.Rigidbody: keeps its values; forces change the velocities as one physics step would; a body
// set moving flies under gravity and drag until it meets another object's collider, where it stops (no other simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_velocity = Vector3.zero;
        Vector3 m_angularVelocity = Vector3.zero;
        float m_mass = 1.0f;
        float m_angularDrag = 0.05f;
        bool m_useGravity = true;
        bool m_detectCollisions = true;
        bool m_sleeping;

        static readonly List<Rigidbody> s_moving = new List<Rigidbody>();

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; m_sleeping = false; Moving(); }
        }

        public Vector3 angularVelocity
        {
            get { return m_angularVelocity; }
            set { m_angularVelocity = value; m_sleeping = false; }
        }

        public bool isKinematic { get; set; }

        public bool useGravity
        {
            get { return m_useGravity; }
            set { m_useGravity = value; }
        }

        public float mass
        {
            get { return m_mass; }
            set { m_mass = value; }
        }

        public float drag { get; set; }

        public float angularDrag
        {
            get { return m_angularDrag; }
            set { m_angularDrag = value; }
        }

        public bool detectCollisions
        {
            get { return m_detectCollisions; }
            set { m_detectCollisions = value; }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            m_velocity += Change(force, mode);
            m_sleeping = false;
            Moving();
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForceAtPosition(force, position, ForceMode.Force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            // The lever arm is measured from transform.position, whereas Unity measures it from
            // the body's world center of mass.
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceMode.Force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            // Torque goes through the same mass-based Change as linear force, so angular velocity
            // ignores the inertia tensor that Unity divides by.
            m_angularVelocity += Change(torque, mode);
            m_sleeping = false;
        }

        public void AddRelativeTorque(float x, float y, float z)
        {
            AddRelativeTorque(new Vector3(x, y, z), ForceMode.Force);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void WakeUp()
        {
            m_sleeping = false;
        }

        public void Sleep()
        {
            m_velocity = Vector3.zero;
            m_angularVelocity = Vector3.zero;
            m_sleeping = true;
        }

        void Moving()
        {
            if (m_velocity != Vector3.zero && !s_moving.Contains(this))
            {
                s_moving.Add(this);
            }
        }

        /// <summary>Moves each moving body one step: gravity and drag change its velocity, and a collider of another
        /// object in its way stops it there and sends it OnCollisionEnter.</summary>
        internal static void StepAll(float dt)
        {
            // Only position is stepped: angular velocity, angularDrag and rotation are never
            // simulated here, unlike Unity.
            foreach (Rigidbody body in s_moving.ToArray())
            {
                if (body.m_destroyed || body.isKinematic || body.m_sleeping || !body.gameObject.activeInHierarchy || body.m_velocity == Vector3.zero)
                {
                    s_moving.Remove(body);
                    continue;
                }
                if (body.m_useGravity)
                {
                    body.m_velocity += Physics.gravity * dt;
                }
                body.m_velocity *= 1.0f / (1.0f + body.drag * dt);
                Vector3 step = body.m_velocity * dt;
                Transform root = body.transform.root;
                RaycastHit nearest = new RaycastHit();
                bool hit = false;
                // The sweep is a ray from transform.position, so the body's own collider shape and
                // size play no part, unlike Unity's shape contacts.
                foreach (RaycastHit h in Physics.RaycastAll(body.transform.position, step, step.magnitude))
                {
                    if (!h.collider.isTrigger && h.collider.transform.root != root && (!hit || h.distance < nearest.distance))
                    {
                        nearest = h;
                        hit = true;
                    }
                }
                if (!hit)
                {
                    body.transform.position += step;
                    continue;
                }
                body.transform.position = nearest.point + nearest.normal * 0.01f;
                Vector3 relative = body.m_velocity;
                body.m_velocity = Vector3.zero;
                s_moving.Remove(body);
                // The body stops dead with no bounce or friction, and only its own object gets
                // OnCollisionEnter; Unity also sends it to the other collider's object.
                body.gameObject.SendMessage("OnCollisionEnter", new Collision(nearest.collider, relative, new ContactPoint(nearest.point, nearest.normal, body.GetComponent<Collider>(), nearest.collider)), SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void ResetAll()
        {
            s_moving.Clear();
        }

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            float inverseMass = m_mass > 0.0f ? 1.0f / m_mass : 0.0f;
            switch (mode)
            {
                case ForceMode.Impulse:
                    return amount * inverseMass;
                case ForceMode.VelocityChange:
                    return amount;
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                default:
                    return amount * (inverseMass * Time.fixedDeltaTime);
            }
        }
    }
}
