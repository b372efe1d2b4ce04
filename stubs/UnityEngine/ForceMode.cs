// Stand-in for the Unity engine: ForceMode (how a force changes a rigidbody's velocity).
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }
}
