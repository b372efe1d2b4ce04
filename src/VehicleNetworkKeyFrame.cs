using UnityEngine;

/// <summary>
/// The state of a vehicle's body at one moment (game time, in seconds), as sent between machines
/// or predicted for an animation.
/// </summary>
public struct VehicleNetworkKeyFrame
{
    public Vector3 position;
    public Quaternion orientation;
    public Vector3 velocity;
    public Vector3 angularVelocity;
    public float timeStamp;
}
