// Stand-in for UnityEngine.Joint, FixedJoint and HingeJoint (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public class Joint : Component
    {
        float m_breakForce = float.PositiveInfinity;

        public float breakForce
        {
            get { return m_breakForce; }
            set { m_breakForce = value; }
        }
    }

    public class FixedJoint : Joint
    {
    }

    /// <summary>
    /// This stub has no angle, motor, spring or limits, unlike Unity's HingeJoint.
    /// </summary>
    public class HingeJoint : Joint
    {
    }
}
