using System.Collections.Generic;
using Player;
using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// A platform group: a lobby that players create, join and leave, with a leader, its members and
    /// a network connection to each of them.
    /// </summary>
    public interface IMultiplayerGroupInfo
    {
        void LeaveAndDestroyGroupImmediately(IMultiplayerGroupEvents.OnCompletionDelegate onCompletionDelegate);

        ulong GetLobbyID();

        void ForAllConnections(ConnectionCallback callback);

        NetworkConnection GetConnection(string platformID);

        bool IsGroupLeader(PlatformID platformId);

        GroupMember GetGroupMember(string platformIdString);

        GroupMember GetGroupLeader();

        List<GroupMember> GetGroupMembers();
    }
}
