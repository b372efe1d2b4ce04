using Engine;
using Multiplayer;
using Player;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;





namespace Steam
{
	/// <summary>
	/// Steam lobby wrapper driven by two paths: Update() runs the request state machine once per
	/// tick, and the Handle* methods receive Steam callbacks. Each Handle* method returns true only
	/// when the callback belongs to this lobby.
	/// </summary>
	public class SteamGroupInstance : IMultiplayerGroupInfo
	{
		/// <summary>
		/// Measured in GameTime.LocalTime units from the moment the lobby is entered, not from the
		/// JoinLobby call.
		/// </summary>
		private static readonly double LobbyApprovalTimeOut = 10;

		private List<GroupMember> m_lobbyMembers = new List<GroupMember>();

		public GroupNetworkState m_currentState = GroupNetworkState.Idle;

		public GroupNetworkState m_newState = GroupNetworkState.Idle;

		private string m_errorString;

		private Steamworks.CSteamID m_lobbyID;

		public event IMultiplayerGroupEvents.OnGroupMembersChangedDelegate OnGroupMembersChanged;
		private int m_maxMembers;
		private bool m_invisible;
		private Steamworks.CSteamID m_cachedOwnerID;
		private IMultiplayerGroupEvents.OnCompletionDelegate m_externalCompletionCallback;
		/// <summary>
		/// Lobby data key written only by the leader. Its value is a colon-terminated list of
		/// approved Steam IDs, e.g. "111:222:".
		/// </summary>
		private string LobbyDataKey_HostApprovedMembers = "HostConfirmedMembers";
		private ConnectionCallback m_currentCallback;
		/// <summary>
		/// -1 means the lobby has not been entered yet, so the approval timeout in WaitingToJoin
		/// does not run.
		/// </summary>
		private double m_lobbyEnteredTimeStamp = -1;
		private SteamNetworkConnectionPool m_connectionPool = new SteamNetworkConnectionPool();
		private SteamNetworkConnectionPool.SteamConnectionCallback m_processConnectionCallback;

		public SteamGroupInstance(int maxMembers, bool invisible)
		{
			m_maxMembers = maxMembers;
			m_invisible = invisible;
			m_currentCallback = null;
			m_processConnectionCallback = new SteamNetworkConnectionPool.SteamConnectionCallback (ProcessConnectionCallback);
			OnGroupMembersChanged = null;
			if (OnGroupMembersChanged != null)
			{
			}
			m_connectionPool.ClearConnections ();
		}


		/// <summary>
		/// SetState only records m_newState. It is applied here, so stateChanged is true for
		/// exactly one tick after a SetState and completion callbacks fire once per transition.
		/// </summary>
		public void Update()
		{
			bool stateChanged = m_currentState != m_newState;
			m_currentState = m_newState;

			switch (m_currentState) 
			{
			case GroupNetworkState.Idle:

				break;

			case GroupNetworkState.CreateRequested:
				if (m_invisible)
				{
					SteamMatchmaking.CreateLobby (ELobbyType.k_ELobbyTypeInvisible, m_maxMembers);
				}
				else
				{
					SteamMatchmaking.CreateLobby (ELobbyType.k_ELobbyTypePrivate, m_maxMembers);
				}
				// Manually change the state - IE We don't want it to as soon as the above function 
				// is called, and it doesn't automatically by default.
				ForceState(GroupNetworkState.WaitingToCreate);
				
				break;
			case GroupNetworkState.WaitingToCreate:

				break;

			case GroupNetworkState.Created:
				if (stateChanged)
				{
					CallExternalCompletionCallback ();
				}
				
				break;

			case GroupNetworkState.JoinRequested:
				// Cleared so a timestamp from an earlier lobby entry cannot start the timeout
				// early.
				m_lobbyEnteredTimeStamp = -1;
				SteamMatchmaking.JoinLobby (m_lobbyID);
				// HandleLobbyEntered relies on seeing WaitingToJoin here to start the approval
				// timer.
				ForceState(GroupNetworkState.WaitingToJoin);
				break;

			case GroupNetworkState.WaitingToJoin:

				// If we're pending on completion - we want to check if we'stored we've been approved
				CSteamID platformID = SteamUser.GetSteamID ();
				// Approval means appearing in m_lobbyMembers, which RefreshLobbyMembers builds
				// from the leader's approved list.
				bool isApproved = GetGroupMember(platformID.ToString()) != null;
				
				if (isApproved == true)
				{
					SetState(GroupNetworkState.Joined);
				}
				else
				{
					// Check how long we've been waiting for...?
					if (m_lobbyEnteredTimeStamp > -1)
					{
						double timeFromEntry = GameTime.LocalTime - m_lobbyEnteredTimeStamp;

						if (timeFromEntry > LobbyApprovalTimeOut)
						{
							m_errorString = "Timed out waiting for approval";
							SetState(GroupNetworkState.Error);
						}
					}
				}

				break;

			case GroupNetworkState.Joined:
				if (stateChanged)
				{
					CallExternalCompletionCallback ();
				}
				
				break;

			case GroupNetworkState.LeaveRequested:
				if (m_lobbyID.m_SteamID == 0)
				{
					m_errorString = "Not in a group to leave";
				}
				SteamMatchmaking.LeaveLobby (m_lobbyID);
				
				// LeaveRequested arrives through SetState, so this fires on the first tick.
				// ForceState to Idle then returns without a second callback.
				if (stateChanged)
				{
					CallExternalCompletionCallback ();
				}

				ForceState(GroupNetworkState.Idle);

				break;

			case GroupNetworkState.Error:

				if (stateChanged)
				{
					CallExternalCompletionCallback ();
				}
				
				break;

			}
		}

		public ulong LobbyID { get { return m_lobbyID.m_SteamID; } }

		public string GetError()
		{
			return m_errorString;
		}

		/// <summary>
		/// Unlike SetState, this produces no stateChanged tick, so no completion callback is raised
		/// for the new state.
		/// </summary>
		private void ForceState(GroupNetworkState state)
		{
			m_currentState = state;
			m_newState = state;
		}

		public void SetState(GroupNetworkState state)
		{
			m_newState = state;
		}

		// Create a group if one doesn't exist
		public void CreateGroupIfNecessary(IMultiplayerGroupEvents.OnCompletionDelegate onConnectDelegate)
		{
			// Only allowed from Idle. Otherwise the delegate is invoked at once with an error and
			// the state is left unchanged.
			if (m_currentState != GroupNetworkState.Idle) 
			{
				onConnectDelegate.Invoke("Group not in a valid state to create or join a new one!", this);
				return;
			}

			m_externalCompletionCallback = onConnectDelegate;

			SetState (GroupNetworkState.CreateRequested);
		}

		/// <summary>
		/// Everything is torn down synchronously. The delegate receives any pending error string
		/// (null if none), and listeners are told the member list is now empty.
		/// </summary>
		public void LeaveAndDestroyGroupImmediately(IMultiplayerGroupEvents.OnCompletionDelegate onCompletionDelegate)
		{
			SteamMatchmaking.LeaveLobby (m_lobbyID);
			ForceState (GroupNetworkState.Idle);
			m_connectionPool.ClearConnections ();
			m_lobbyID = Steamworks.CSteamID.Nil;
			m_lobbyMembers.Clear ();

			m_externalCompletionCallback = onCompletionDelegate;
			CallExternalCompletionCallback ();

			// Force memberlist change
			if (OnGroupMembersChanged != null) 
			{
				OnGroupMembersChanged ();
			}
		}

		public ulong GetLobbyID()
		{
			return m_lobbyID.m_SteamID;
		}

		public void EstablishConnections(bool thisIsTheHost)
		{
			// Nothing to do...?
		}

		public int GetNumConnections()
		{
			return m_connectionPool.GetNumConnections ();
		}

		public void JoinGroup(ulong lobbyID, IMultiplayerGroupEvents.OnCompletionDelegate onCompletionDelegate)
		{
			// Passing null means the teardown of the previous lobby raises no completion callback;
			// the new delegate is stored afterwards.
			LeaveAndDestroyGroupImmediately (null);
			m_lobbyID.m_SteamID = lobbyID;

			m_externalCompletionCallback = onCompletionDelegate;
			
			SetState (GroupNetworkState.JoinRequested);
		}

		public GroupState GetMembershipStatus()
		{
			if (m_currentState != GroupNetworkState.Joined && 
				m_currentState != GroupNetworkState.Created)
			{
				return GroupState.NotInGroup;
			}

			CSteamID selfSteamID = SteamUser.GetSteamID ();

			// Uses the cached owner rather than Steam's owner. RefreshLeader sets it to Nil when
			// Steam's owner is not approved, and then nobody is leader.
			return (m_cachedOwnerID == selfSteamID ? GroupState.IsLeader : GroupState.IsMember);
		}

		private CSteamID GetSteamLobbyOwner()
		{
			return SteamMatchmaking.GetLobbyOwner (m_lobbyID);
		}

		public bool IsGroupLeader(Player.PlatformID platformId)
		{
			return m_cachedOwnerID.m_SteamID == platformId.ToULong ();
		}

		/// <summary>
		/// Returns null when the cached owner is Nil or not in the approved member list.
		/// </summary>
		public GroupMember GetGroupLeader()
		{
			string leaderID = m_cachedOwnerID.ToString ();
			int numMembers = m_lobbyMembers.Count;
			
			for (int checkMemberIndex = 0; checkMemberIndex < numMembers; checkMemberIndex++)
			{
				if (m_lobbyMembers[checkMemberIndex].PlatformId == leaderID)
				{
					return m_lobbyMembers[checkMemberIndex];
				}
			}
			
			return null;
		}
		
		public GroupMember GetGroupMember(string platformIdString)
		{
			int numMembers = m_lobbyMembers.Count;

			for (int checkMemberIndex = 0; checkMemberIndex < numMembers; checkMemberIndex++)
			{
				if (m_lobbyMembers[checkMemberIndex].PlatformId == platformIdString)
				{
					return m_lobbyMembers[checkMemberIndex];
				}
			}

			return null;
		}
		
		
		public NetworkConnection GetConnection(ulong platformID)
		{
			return m_connectionPool.GetConnection (new Steamworks.CSteamID(platformID));
		}

		/// <summary>
		/// Accepts "id" or "id:suffix", e.g. "123:4" resolves to 123. Any parse failure (null,
		/// non-numeric, overflow) is swallowed and returns null.
		/// </summary>
		public NetworkConnection GetConnection(string platformID)
		{
			try
			{
				ulong steamID = 0;
				
				if (platformID.Contains (":"))
				{
					string[] stringParts = platformID.Split (new char[]{':'});
					
					steamID = Convert.ToUInt64(stringParts[0]);
				}
				else
				{
					steamID = Convert.ToUInt64(platformID);
				}
				
				return GetConnection(steamID);
			}
			catch
			{
				
			}
			return null;
		}
		
		public List<GroupMember> GetGroupMembers()
		{
			return m_lobbyMembers;
		}
		
		/// <summary>
		/// The callback is held in a field only for the duration of the pool iteration. A nested
		/// call from inside the callback would clear it for the outer loop.
		/// </summary>
		public void ForAllConnections(ConnectionCallback callback)
		{
			m_currentCallback = callback;
			m_connectionPool.ForAllConnections (m_processConnectionCallback);
			m_currentCallback = null;
		}

		private void ProcessConnectionCallback(NetworkConnection connection)
		{
			m_currentCallback (connection);
		}
		
		public void OpenInvitePrompt ()
		{
			if (!SteamAPI.IsSteamRunning ()) return;

			
			SteamFriends.ActivateGameOverlayInviteDialog (m_lobbyID);
		}
		
		public void KickPersona(Player.PlatformID platformId)
		{
			// Convert throws on a non-numeric value before the Steam check is reached.
			ulong steamID = Convert.ToUInt64 (platformId.Value);
			
			if (!SteamAPI.IsSteamRunning()) return;
			SteamNetworkConnection connection = m_connectionPool.GetConnection (new Steamworks.CSteamID(steamID));
			
			if (connection != null)
			{
				connection.ForceDisconnect();
			}
			
			// Only has an effect on the leader, whose refresh leaves a disconnected connection out
			// of the approved list.
			RefreshLobbyMembers (LobbyRefreshReason.AuthoritativeUpdate);
		}
		
		public void ViewProfile(Player.PlatformID platformId)
		{
			if (!SteamAPI.IsSteamRunning()) return;
			
			ulong steamID = Convert.ToUInt64 (platformId.Value);
			
			Steamworks.SteamFriends.ActivateGameOverlayToUser("steamid", new CSteamID(steamID));
		}

		public void MakeLeader(Player.PlatformID platformId)
		{
			if (!SteamAPI.IsSteamRunning()) return;

			CSteamID selfSteamID = SteamUser.GetSteamID ();
			CSteamID currentLobbyOwner = SteamMatchmaking.GetLobbyOwner(m_lobbyID);

			// Only the current Steam owner may hand over leadership.
			if (currentLobbyOwner != selfSteamID)
			{
				// We should never be able to get here, but we're adding it in just to be sure
				return;
			}

			CSteamID newOwner = new Steamworks.CSteamID (platformId.ToULong ());
			
			// Internal error - returns bool but has no value or pass/fail callback
			SteamMatchmaking.SetLobbyOwner (m_lobbyID, newOwner);
		}

		/// <summary>
		/// True only if the ID is both in Steam's current member list and in the leader-approved
		/// list.
		/// </summary>
		private bool CheckMemberIsValid(CSteamID checkSteamID)
		{
			ulong[] explicitlyApprovedIDList = GetLeaderApprovedMembers ();
			
			int numMembers = SteamMatchmaking.GetNumLobbyMembers (m_lobbyID);
			for (int memberIndex = 0; memberIndex < numMembers; memberIndex++)
			{
				// Extract membership data
				CSteamID memberSteamID = SteamMatchmaking.GetLobbyMemberByIndex (m_lobbyID, memberIndex);

				if (checkSteamID == memberSteamID)
				{
					// We're over in this instance to find the member we want to check
					
					// Check if we have the entry explicitly confirmed by the leader - if we're laggy we might not be in the member list
					bool isApproved = IsMemberApproved(explicitlyApprovedIDList, memberSteamID.m_SteamID);
					
					if (isApproved == true)
					{
						return true;
					}
				}
			}
			return false;
		}

		
		private void ReceiveLobbyIDFromCallback(EResult result, CSteamID lobbyID)
		{
			if (result == Steamworks.EResult.k_EResultOK)
			{
				m_lobbyID = lobbyID;
			}
			else
			{
				SetGroupCreationError (result.ToString());
			}
		}

		/// <summary>
		/// Order matters: the leader must be resolved first because leader status decides which
		/// events are acted on. The leader reacts to membership events, while other members react
		/// to lobby data written by the leader.
		/// </summary>
		public void RefreshLobbyMembers(LobbyRefreshReason reason)
		{
			// Firstly, check if we need to switch the leader
			RefreshLeader ();

			// We always call this function on some change in lobby membership - so
			CSteamID selfSteamID = SteamUser.GetSteamID ();

			// With no valid cached owner, the existing member list is kept untouched and no change
			// event fires.
			if (!m_cachedOwnerID.IsValid ())
			{
				return;
			}
			
			bool isLobbyLeader = (m_cachedOwnerID == selfSteamID);

			if (reason == LobbyRefreshReason.AuthoritativeUpdate && isLobbyLeader == false)
			{
				// We ignore lobby callback refreshes if we're not the lobby leader
				return;
			}
			if (reason == LobbyRefreshReason.DataUpdate && isLobbyLeader == true)
			{
				// We ignore lobby data refreshes if we're the lobby leader
				return;
			}
			// Cleared before the rebuild. Listeners are notified only after the new list is
			// complete.
			m_lobbyMembers.Clear ();

			// Choose which events to trigger refreshes from
			if (isLobbyLeader)
			{
				LeaderRefreshMembers();
			}
			else
			{
				MemberRefreshMembers();
			}


			// Force memberlist change
			if (OnGroupMembersChanged != null) 
			{
				OnGroupMembersChanged ();
			}
		}
		
		private void RefreshLeader()
		{
			CSteamID newLeader = GetSteamLobbyOwner ();

			// This might the same ID as before - EG On a leader refresh where the ID hasn't changed, it might just have a new member or might have removed a member
			if (newLeader != m_cachedOwnerID)
			{
				// If we WOULD NOT allow this - IE They are not a validated member then we're not allowed to change leader
				if (CheckMemberIsValid(newLeader) == false)
				{
					m_cachedOwnerID = CSteamID.Nil;
				}
				else
				{
					// Otherwise we're all good!
					m_cachedOwnerID = newLeader;
				}
			}
		}

		/// <summary>
		/// A member is approved if they have no connection yet (one is created) or a live one.
		/// Anyone whose connection is disconnected is dropped from the published list.
		/// </summary>
		private void LeaderRefreshMembers()
		{
			string approvedMemberString = string.Empty;

			int numMembers = SteamMatchmaking.GetNumLobbyMembers(m_lobbyID);
			for (int memberIndex = 0; memberIndex < numMembers; memberIndex++)
			{
				// Extract membership data
				CSteamID memberSteamID = SteamMatchmaking.GetLobbyMemberByIndex (m_lobbyID, memberIndex);

				// Look for, and delete any connections that no longer match
				SteamNetworkConnection connection = m_connectionPool.GetConnection (memberSteamID);

				bool approveMember = false;
				if (connection == null)
				{
					// If we don't already have a connection for them, we should create one
					m_connectionPool.CreateConnection(memberSteamID);
					approveMember = true;
				}
				else if (connection.IsDisconnected == false)
				{
					// If we have a connection already and it's valid - we also accept it
					approveMember = true;
				}

				if (approveMember)
				{
					m_lobbyMembers.Add(new SteamGroupMember(memberSteamID, SteamFriends.GetFriendPersonaName (memberSteamID), memberIndex, this));
					
					// Every ID gets a trailing colon, e.g. "111:" then "111:222:".
					// GetLeaderApprovedMembers depends on that final empty part.
					approvedMemberString = approvedMemberString + memberSteamID + ":" ;
				}
			}
			
			// Over write the existing 
			string currentApprovedList = SteamMatchmaking.GetLobbyData (m_lobbyID, LobbyDataKey_HostApprovedMembers);
			
			// Written only on change, so unchanged lists do not cause extra lobby data updates for
			// members.
			if (currentApprovedList != approvedMemberString)
			{
				SteamMatchmaking.SetLobbyData(m_lobbyID, LobbyDataKey_HostApprovedMembers, approvedMemberString);
			}
		}
		
		/// <summary>
		/// Lists only users present both in the Steam lobby and in the leader's published list, and
		/// makes sure each of them has a connection.
		/// </summary>
		private void MemberRefreshMembers()
		{
			ulong[] explicitlyApprovedIDList = GetLeaderApprovedMembers ();

			int numMembers = SteamMatchmaking.GetNumLobbyMembers(m_lobbyID);
			for (int memberIndex = 0; memberIndex < numMembers; memberIndex++)
			{
				// Extract membership data
				CSteamID memberSteamID = SteamMatchmaking.GetLobbyMemberByIndex (m_lobbyID, memberIndex);

				// Check if we have the entry explicitly confirmed by the leader - if we're laggy we might not be in the member list
				bool isApproved = IsMemberApproved(explicitlyApprovedIDList, memberSteamID.m_SteamID);
				
				if (isApproved == true)
				{
					m_lobbyMembers.Add(new SteamGroupMember(memberSteamID, SteamFriends.GetFriendPersonaName (memberSteamID), memberIndex, this));

					// If we don't have a connection to this person - we should make one
					SteamNetworkConnection connection = m_connectionPool.GetConnection (memberSteamID);
					
					if (connection == null)
					{
						// If we don't already have a connection for them, we should create one
						m_connectionPool.CreateConnection(memberSteamID);
					}
					
					
					
				}
			}
		}

		private void SetGroupCreationError(string errorString)
		{
			m_errorString = errorString;

			SetState (GroupNetworkState.Error);
		}

		/// <summary>
		/// "111:222:" splits into "111", "222" and "", giving 2 IDs. An empty or unset value
		/// returns null. A non-numeric part throws FormatException.
		/// </summary>
		private ulong[] GetLeaderApprovedMembers()
		{
			string approvedListString = SteamMatchmaking.GetLobbyData (m_lobbyID, LobbyDataKey_HostApprovedMembers);

			if (approvedListString.Length > 0)
			{
				string[] stringArray = approvedListString.Split (new char[]{':'});

				// We deliberately ignore the last parse, because it's always a null memeber
				int numMembers = stringArray.Length - 1;

				ulong[] resultArray = new ulong[numMembers];
				for (int userIndex = 0; userIndex < numMembers; userIndex++)
				{
					resultArray[userIndex] = Convert.ToUInt64 (stringArray[userIndex]);
				}

				return resultArray;
			}

			return null;
		}

		private bool IsMemberApproved(ulong[] approvedMembers, ulong memberID)
		{
			// A null list is fetched once more. If it is still null, nobody counts as approved.
			if (approvedMembers == null)
			{
				approvedMembers = GetLeaderApprovedMembers ();
			}

			if (approvedMembers == null) 
			{
				return false;
			}
			
			int numMembers = approvedMembers.Length;
			for (int checkIndex = 0; checkIndex < numMembers; checkIndex++)
			{
				if (approvedMembers[checkIndex] == memberID)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Passes the pending error (null on success), then clears both the error and the delegate
		/// so each request completes only once.
		/// </summary>
		public void CallExternalCompletionCallback()
		{
			if (m_externalCompletionCallback != null) 
			{
				m_externalCompletionCallback (m_errorString, this);
			}
			m_errorString = null;
			m_externalCompletionCallback = null;
		}

		
		public bool HandleLobbyCreated(LobbyCreated_t lobbyDetails)
		{
			// Creation results outside WaitingToCreate are left for other handlers, and so are those
			// that come after this group took its own (its new state is set until its next update).
			if (m_currentState != GroupNetworkState.WaitingToCreate || m_newState != GroupNetworkState.WaitingToCreate)
			{
				return false;
			}

			// This is the CALLBACK returned when a LOBBY is created
			// Returns details about a created lobby
			if (lobbyDetails.m_ulSteamIDLobby == 0)
			{
				switch (lobbyDetails.m_eResult)
				{
					// This is the correct success case
					case Steamworks.EResult.k_EResultOK:
						break;
						
					// In all the fail cases, it's possible that lobbyDetails might hold
					// an invalid lobby, and what the expected behaviour in these cases
					// is for the lobby to be invalid.
					case Steamworks.EResult.k_EResultNoConnection:
						SetGroupCreationError ("k_EResultNoConnection");
						break;
					case Steamworks.EResult.k_EResultTimeout:
						SetGroupCreationError ("k_EResultTimeout");
						break;
					case Steamworks.EResult.k_EResultFail:
						SetGroupCreationError ("k_EResultFail");
						break;
					case Steamworks.EResult.k_EResultAccessDenied:
						SetGroupCreationError ("k_EResultAccessDenied");
						break;
					case Steamworks.EResult.k_EResultLimitExceeded:
						SetGroupCreationError ("k_EResultLimitExceeded");
						break;
						
					default:
						break;
				}
				return true;

			}

			ReceiveLobbyIDFromCallback(lobbyDetails.m_eResult, new Steamworks.CSteamID(lobbyDetails.m_ulSteamIDLobby));

			// Valid lobby!
			SetState (GroupNetworkState.Created);

			return true;
		}

		public bool HandleLobbyEntered(LobbyEnter_t lobbyDetails)
		{
			// Callback for lobby entering!
			if (lobbyDetails.m_ulSteamIDLobby == 0) 
			{
				SetGroupCreationError("entered an invalid lobby id");
				return true;
			}
			
			// Enter events for other lobbies are not consumed.
			if (lobbyDetails.m_ulSteamIDLobby != m_lobbyID.m_SteamID)
			{
				return false;
			}

			bool handleError = false;

			//Possible values are k_EChatRoomEnterResponseSuccess, k_EChatRoomEnterResponseDoesntExist, 
			// k_EChatRoomEnterResponseNotAllowed, k_EChatRoomEnterResponseFull, k_EChatRoomEnterResponseError, 
			// k_EChatRoomEnterResponseBanned, k_EChatRoomEnterResponseLimited, k_EChatRoomEnterResponseClanDisabled, 
			// k_EChatRoomEnterResponseCommunityBan, k_EChatRoomEnterResponseMemberBlockedYou, k_EChatRoomEnterResponseYouBlockedMember 
			switch (lobbyDetails.m_EChatRoomEnterResponse)
			{
				// This is the correct success case
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess:
					break;
					
				// In all the fail cases, it's possible that lobbyDetails might hold
				// an invalid lobby, and what the expected behaviour in these cases
				// is for the lobby to be invalid.
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist:
					SetGroupCreationError ("ChatRoomEnterResponseDoesntExist");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed:
					SetGroupCreationError ("ChatRoomEnterResponseNotAllowed");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseFull:
					SetGroupCreationError ("ChatRoomEnterResponseFull");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseError:
					SetGroupCreationError ("ChatRoomEnterResponseError");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseBanned:
					SetGroupCreationError ("ChatRoomEnterResponseBanned");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseLimited:
					SetGroupCreationError ("ChatRoomEnterResponseLimited");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseClanDisabled:
					SetGroupCreationError ("ChatRoomEnterResponseClanDisabled");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseCommunityBan:
					SetGroupCreationError ("ChatRoomEnterResponseCommunityBan");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseMemberBlockedYou:
					SetGroupCreationError ("ChatRoomEnterResponseMemberBlockedYou");
					handleError = true;
					break;
				case (uint)Steamworks.EChatRoomEnterResponse.k_EChatRoomEnterResponseYouBlockedMember:
					SetGroupCreationError ("ChatRoomEnterResponseYouBlockedMember");
					handleError = true;
					break;
			}
			
			// Also checked for a success response, so an enter that does not contain us still
			// fails.
			if (Groups_Steam.CheckIsSelfInLobby(lobbyDetails.m_ulSteamIDLobby) == false)
			{
				SetGroupCreationError("EnteredLobbyButSelfNotFound");
				handleError = true;
			}

			if (handleError)
				return true;

			ReceiveLobbyIDFromCallback(Steamworks.EResult.k_EResultOK, new Steamworks.CSteamID(lobbyDetails.m_ulSteamIDLobby));

			// Set directly, without the approval check in RefreshLeader.
			m_cachedOwnerID = SteamMatchmaking.GetLobbyOwner (m_lobbyID);

			CSteamID selfSteamID = SteamUser.GetSteamID ();
			// When we own the lobby, the member list and approved lobby data are built
			// immediately.
			if (m_cachedOwnerID == selfSteamID)
			{
				// if we're the owner - our callbacks might not get delivered
				// so we're going to force the member list to refresh
				RefreshLobbyMembers(LobbyRefreshReason.AuthoritativeUpdate);
			}

			// Valid lobby!
			switch (m_currentState) 
			{
			case GroupNetworkState.WaitingToCreate:
			case GroupNetworkState.Created:
				SetState(GroupNetworkState.Created);
				break;

			// The timestamp starts the approval timeout that Update checks.
			case GroupNetworkState.WaitingToJoin:
				// We record the time at which the lobby enter was called
				// This is because we need to wait to be allowed in by the leader on the other side - 
				// and we want to time out if this is taking too long!
				m_lobbyEnteredTimeStamp = GameTime.LocalTime;
				break;

			// An enter event in any other state, e.g. Idle, is treated as an error.
			default:
				SetGroupCreationError ("Invalid state for entering lobby");
				break;
			}
			
			return true;
		}

		/// <summary>
		/// Data is accepted only from senders in the approved member list, matched by ID string.
		/// Unknown senders and members without a Steam connection get false.
		/// </summary>
		public bool HandleDataRead(byte[] dataBuffer, uint numBytes, CSteamID senderId, int channelId)
		{
			int numMembers = m_lobbyMembers.Count;

			string senderIdString = senderId.ToString ();

			for ( int checkMember = 0; checkMember < numMembers; checkMember++)
			{
				// Figure out if this message is coming from a person we expect
				if (m_lobbyMembers[checkMember].PlatformId == senderIdString )
				{
					// If all of these go through, the stuff is valid and that person is in our group!
					SteamGroupMember member = m_lobbyMembers[checkMember] as SteamGroupMember;
					if (member != null)
					{
						SteamNetworkConnection connection = member.NetworkConnection() as SteamNetworkConnection;

						if (connection == null)
						{
							// I'm curious how this could happen in practice
							return false;
						}
						connection.TransportRecieve(dataBuffer, (int)numBytes, channelId);

						return true;
					}
				}
			}


			return false;
		}

		public bool HandleLobbyChatUpdate(LobbyChatUpdate_t chatDetails)
		{
			if (chatDetails.m_ulSteamIDLobby == m_lobbyID.m_SteamID)
			{
				// Entered is included too, so a user who re-enters gets a fresh connection from
				// the leader refresh instead of an old disconnected one.
				if ((chatDetails.m_rgfChatMemberStateChange & (uint)Steamworks.EChatMemberStateChange.k_EChatMemberStateChangeEntered) > 0 ||
				    (chatDetails.m_rgfChatMemberStateChange & (uint)Steamworks.EChatMemberStateChange.k_EChatMemberStateChangeLeft) > 0 ||
				    (chatDetails.m_rgfChatMemberStateChange & (uint)Steamworks.EChatMemberStateChange.k_EChatMemberStateChangeDisconnected) > 0 ||
				    (chatDetails.m_rgfChatMemberStateChange & (uint)Steamworks.EChatMemberStateChange.k_EChatMemberStateChangeKicked) > 0 ||
				    (chatDetails.m_rgfChatMemberStateChange & (uint)Steamworks.EChatMemberStateChange.k_EChatMemberStateChangeBanned) > 0)
				{
					CSteamID exitedMember = new CSteamID(chatDetails.m_ulSteamIDUserChanged);
					
					// We need to close the connection - if they've unexpectedly dropped out
					m_connectionPool.RemoveConnection(exitedMember);
				}
				// Runs for every chat update in this lobby, not only for the flags above.
				RefreshLobbyMembers(LobbyRefreshReason.AuthoritativeUpdate);
				return true;
			}
			return false;
		}

		public bool HandleLobbyDataUpdate(LobbyDataUpdate_t dataUpdate)
		{
			// Steam reports lobby-wide data changes with the member ID equal to the lobby ID.
			// Per-member data changes are ignored here.
			if (dataUpdate.m_ulSteamIDLobby == dataUpdate.m_ulSteamIDMember && dataUpdate.m_ulSteamIDLobby == m_lobbyID.m_SteamID)
			{
				RefreshLobbyMembers(LobbyRefreshReason.DataUpdate);
				return true;
			}
			return false;
		}

		public bool HandleKicked(LobbyKicked_t kickDetails)
		{
			if (kickDetails.m_ulSteamIDLobby == m_lobbyID.m_SteamID)
			{
				RefreshLobbyMembers(LobbyRefreshReason.AuthoritativeUpdate);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A P2P session is accepted only from users Steam reports in this lobby. It is refused
		/// when their connection exists but is disconnected, e.g. after a kick. With no connection
		/// at all, the session is accepted.
		/// </summary>
		public bool HandleSessionRequest(P2PSessionRequest_t requestDetails)
		{
			// See if it's from someone in this lobby...?
			bool authBySource = SteamFriends.IsUserInSource (requestDetails.m_steamIDRemote, m_lobbyID);

			if (authBySource)
			{
				SteamNetworkConnection connection = m_connectionPool.GetConnection (requestDetails.m_steamIDRemote);
				if (connection != null && connection.IsDisconnected == true)
				{
					// We don't have a connection for that user!
					return false;
				}
			}
			
			return authBySource;
		}


		public void DebugLogGroup()
		{
		}

		public override string ToString ()
		{
			return "Connections (" + GetNumConnections() + "), State (" + m_currentState.ToString() + ")";
		}

		public string ToLog()
		{
			return ToString ();
		}

		/// <summary>
		/// Waiting* states are entered through ForceState and left by Steam callbacks or the
		/// approval timeout.
		/// </summary>
		public enum GroupNetworkState
		{
			Idle,						// No state
			CreateRequested,			// user has requested a group be created
			WaitingToCreate,			// We've asked steam for the group!
			Created,					// We've got and handled the group valid creation callback
			JoinRequested,				// User has requested we join a group
			WaitingToJoin,				// We've asked steam to join the group
			Joined,						// We've been accepted to a group ok! 
			LeaveRequested,				// User has requested we leave the group
			Error						// Something went wrong!
		};

	}
}
