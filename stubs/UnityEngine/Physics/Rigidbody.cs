// Stand-in for UnityEngine.Rigidbody: keeps its values; forces change the velocities as one physics step would, with no simulation.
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

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; m_sleeping = false; }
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
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForceAtPosition(force, position, ForceMode.Force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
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
