/*
 * Implements IMultiplayerGroupInfo so that every request completes at once without forming a
 * group. CreateGroupIfNecessary, LeaveAndDestroyGroupImmediately and JoinGroup pass the string
 * "Platform Not Implemented" and this instance to their completion callback when one is given.
 * Every query reports that no group exists: lobby ID 0, zero connections, NotInGroup status, and
 * null for members, leader and connections. The remaining actions return without doing anything.
 */
using UnityEngine;
using System.Collections.Generic;

namespace XB1
{
    public class SignalingGroupInstance : Multiplayer.IMultiplayerGroupInfo
    {
        public event Multiplayer.IMultiplayerGroupEvents.OnGroupMembersChangedDelegate OnGroupMembersChanged;

        public SignalingGroupInstance()
        {
        }

        public void CreateGroupIfNecessary(Multiplayer.IMultiplayerGroupEvents.OnCompletionDelegate onCompletion)
        {
            // The callback runs synchronously, before this method returns. A null callback is
            // skipped, so the call then has no effect.
            if (onCompletion != null)
            {
                onCompletion("Platform Not Implemented", this);
            }
        }

        public void LeaveAndDestroyGroupImmediately(Multiplayer.IMultiplayerGroupEvents.OnCompletionDelegate onCompletion)
        {
            if (onCompletion != null)
            {
                onCompletion("Platform Not Implemented", this);
            }
        }

        public void JoinGroup(ulong groupId, Multiplayer.IMultiplayerGroupEvents.OnCompletionDelegate onCompletion)
        {
            if (onCompletion != null)
            {
                onCompletion("Platform Not Implemented", this);
            }
        }

        public void RefreshLobbyMembers(Multiplayer.LobbyRefreshReason reason)
        {
        }

        public ulong GetLobbyID()
        {
            return 0;
        }

        public void EstablishConnections(bool thisIsTheHost)
        {
        }

        public void ForAllConnections(Multiplayer.ConnectionCallback callback)
        {
        }

        public int GetNumConnections()
        {
            // Zero matches ForAllConnections, which never invokes its callback.
            return 0;
        }

        public UnityEngine.Networking.NetworkConnection GetConnection(ulong platformID)
        {
            // Both GetConnection overloads return null for any ID, so callers must handle a
            // missing connection.
            return null;
        }

        public UnityEngine.Networking.NetworkConnection GetConnection(string platformID)
        {
            return null;
        }

        public void OpenInvitePrompt()
        {
        }

        public void KickPersona(Player.PlatformID platformId)
        {
        }

        public void ViewProfile(Player.PlatformID platformId)
        {
        }

        public void MakeLeader(Player.PlatformID platformId)
        {
        }

        public bool IsGroupLeader(Player.PlatformID platformId)
        {
            // No platform ID is ever reported as leader.
            return false;
        }

        public Multiplayer.GroupState GetMembershipStatus()
        {
            // Stays NotInGroup whatever Create or Join calls came before.
            return Multiplayer.GroupState.NotInGroup;
        }

        public Multiplayer.GroupMember GetGroupMember(string platformIdString)
        {
            return null;
        }

        public Multiplayer.GroupMember GetGroupLeader()
        {
            return null;
        }

        public List<Multiplayer.GroupMember> GetGroupMembers()
        {
            // Returns null rather than an empty list, so callers that iterate the result must
            // check for null first.
            return null;
        }
    }
}
