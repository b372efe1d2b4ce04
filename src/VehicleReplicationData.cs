/// <summary>
/// The key frames a vehicle's body is driven between: the earlier first.
/// </summary>
public class VehicleReplicationData
{
    public VehicleNetworkKeyFrame[] m_keyFrames = new VehicleNetworkKeyFrame[2];
}
