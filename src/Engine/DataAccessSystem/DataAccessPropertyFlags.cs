using System;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The back ends a data property is kept in. Cloud properties are saved with the player's
    /// profile, platform ones come from the platform account, network-shared ones are sent to the
    /// other players of a network game. Authored properties are written only by the owner of the
    /// data (the manager with authority); shared ones by anyone holding it. A network signal marks
    /// network-shared properties that can be sent on their own, such as a vehicle selection.
    /// </summary>
    [Flags]
    public enum DataAccessPropertyFlags
    {
        CloudShared = 1 << 0,
        CloudAuthored = 1 << 1,
        ServerShared = 1 << 2,
        ServerAuthored = 1 << 3,
        Platform = 1 << 4,
        NetworkShared = 1 << 5,
        NetworkSignal_VehicleSelection = 1 << 6,
        All = CloudShared | CloudAuthored | ServerShared | ServerAuthored | Platform | NetworkShared | NetworkSignal_VehicleSelection,
    }
}
