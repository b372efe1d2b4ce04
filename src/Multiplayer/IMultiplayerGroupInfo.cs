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
        event IMultiplayerGroupEvents.OnGroupMembersChangedDelegate OnGroupMembersChanged;

        void CreateGroupIfNecessary(IMultiplayerGroupEvents.OnCompletionDelegate onConnectDelegate);

        void LeaveAndDestroyGroupImmediately(IMultiplayerGroupEvents.OnCompletionDelegate onCompletionDelegate);

        void JoinGroup(ulong lobbyID, IMultiplayerGroupEvents.OnCompletionDelegate onCompletionDelegate);

        void RefreshLobbyMembers(LobbyRefreshReason reason);

        ulong GetLobbyID();

        void EstablishConnections(bool thisIsTheHost);

        void ForAllConnections(ConnectionCallback callback);

        int GetNumConnections();

        NetworkConnection GetConnection(ulong platformID);

        NetworkConnection GetConnection(string platformID);

        void OpenInvitePrompt();

        void KickPersona(PlatformID platformId);

        void ViewProfile(PlatformID platformId);

        void MakeLeader(PlatformID platformId);

        bool IsGroupLeader(PlatformID platformId);

        GroupState GetMembershipStatus();

        GroupMember GetGroupMember(string platformIdString);

        GroupMember GetGroupLeader();

        List<GroupMember> GetGroupMembers();
    }
}
