// Stand-in for UnityEngine.ForceMode (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }
}
