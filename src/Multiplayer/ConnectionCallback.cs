using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// Called for each connection of a group.
    /// </summary>
    public delegate void ConnectionCallback(NetworkConnection connection);
}
