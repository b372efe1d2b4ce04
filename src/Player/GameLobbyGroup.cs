using System;
using System.Collections.Generic;
using Multiplayer;
using UnityEngine.Networking;

namespace Player
{
    /// <summary>
    /// The players of the game being played: this machine's lead and local players, the AI players
    /// the lobby makes, and those of other machines, each bound to the network proxy that stands
    /// for it.
    /// </summary>
    public class GameLobbyGroup
    {
        private readonly List<Persona> m_members = new List<Persona>();
        private readonly List<Persona> m_npcs = new List<Persona>();
        private bool m_isActive;
        private ulong m_lobbyId;

        public int MemberCount { get { return m_members.Count; } }

        /// <summary>
        /// True from activation until shutdown.
        /// </summary>
        public bool IsActive { get { return m_isActive; } }

        /// <summary>
        /// The id of the lobby the game is played in; 0 for a game of this machine only.
        /// </summary>
        public ulong LobbyID { get { return m_lobbyId; } }

        /// <summary>
        /// Opens the lobby under that id: this machine's lead persona joins it first when it is
        /// not a member yet. The callback, when given, is called once the lobby is open.
        /// </summary>
        public void ActivateLobby(Action onActivated, ulong lobbyId, bool isNetworkGame)
        {
            m_isActive = true;
            m_lobbyId = isNetworkGame ? lobbyId : 0;
            Persona lead = PersonaManager.Instance().LocalLeadPersona;
            if (lead != null && !m_members.Contains(lead))
            {
                m_members.Insert(0, lead);
            }
            if (onActivated != null)
            {
                onActivated();
            }
        }

        /// <summary>
        /// Closes the lobby: every member leaves, and the AI players it made are destroyed. The
        /// callback, when given, is called once the lobby is closed.
        /// </summary>
        public void ShutdownLobby(Action onShutdown)
        {
            for (int i = 0; i < m_npcs.Count; ++i)
            {
                m_npcs[i].OnDestroy();
            }
            m_npcs.Clear();
            m_members.Clear();
            m_isActive = false;
            m_lobbyId = 0;
            if (onShutdown != null)
            {
                onShutdown();
            }
        }

        /// <summary>
        /// The state the level flow of the game last entered; Invalid before any.
        /// </summary>
        public Gameplay.ELevelFlowState LevelFlowState { get; private set; } = Gameplay.ELevelFlowState.Invalid;

        /// <summary>
        /// Called by the level flow as it enters a state.
        /// </summary>
        public void OnLevelFlowStateChanged(Gameplay.ELevelFlowState previousState, Gameplay.ELevelFlowState newState)
        {
            LevelFlowState = newState;
        }

        /// <summary>
        /// A new lead persona replaces the lead of before as the first member.
        /// </summary>
        public void OnNewLeadPersona(Persona lead)
        {
            m_members.RemoveAll(member => member.IsLocalLead && member != lead);
            if (!m_members.Contains(lead))
            {
                m_members.Insert(0, lead);
            }
        }

        /// <summary>
        /// The persona joins (once), as a player of this machine or, when isRemote, of another.
        /// </summary>
        public void AddLobbyMember(Persona persona, bool isRemote)
        {
            if (!m_members.Contains(persona))
            {
                m_members.Add(persona);
            }
        }

        public void RemoveLobbyMember(Persona persona)
        {
            m_members.Remove(persona);
        }

        /// <summary>
        /// Makes an AI player in the lobby slot of that index, run by this machine; the slot also
        /// picks its NPC description (name).
        /// </summary>
        public Persona AddNPC(int lobbyIndex)
        {
            Persona npc = new Persona(new PlatformID("NPC" + lobbyIndex), true, lobbyIndex);
            npc.GetDAO<DAOLobby>().LobbyIndex = (byte)lobbyIndex;
            npc.TriggerPlatformLoad();
            m_npcs.Add(npc);
            m_members.Add(npc);
            return npc;
        }

        /// <summary>
        /// The lowest lobby slot no member holds.
        /// </summary>
        public int GetNextAvailableLobbyIndex()
        {
            int index = 0;
            while (m_members.Exists(member => member.GetDAO<DAOLobby>().LobbyIndex == index))
            {
                ++index;
            }
            return index;
        }

        /// <summary>
        /// The players of another machine whose proxies came over the connection (now lost) leave
        /// the lobby: their personas and proxies are destroyed.
        /// </summary>
        public void RemoveMembersOfConnection(NetworkConnection connection)
        {
            for (int i = m_members.Count - 1; i >= 0; --i)
            {
                Persona member = m_members[i];
                MMNetworkProxy proxy = member.NetworkProxy;
                if (member.IsLocal || proxy == null || (proxy.connectionToClient != connection && proxy.connectionToServer != connection))
                {
                    continue;
                }
                m_members.RemoveAt(i);
                member.OnDestroy();
                UnityEngine.Object.Destroy(proxy.gameObject);
            }
        }

        public Persona GetMemberByArrayIndex(int index)
        {
            return m_members[index];
        }

        /// <summary>
        /// The member in that lobby slot, or null when the slot is empty.
        /// </summary>
        public Persona GetMemberByLobbyIndex(int lobbyIndex)
        {
            return m_members.Find(member => member.LobbyIndex == lobbyIndex);
        }

        /// <summary>
        /// A proxy spawned on this machine: the local player's own proxy binds to the local persona
        /// of its platform id; any other makes a new remote persona, which joins the lobby. The
        /// proxy's creation data decide the persona's ids and whether it becomes an NPC.
        /// </summary>
        public void OnNewNetworkProxy(MMNetworkProxy proxy)
        {
            Persona persona = proxy.isLocalPlayer ? FindUnboundLocalPersona(proxy.NewPlatformID) : null;
            if (persona == null)
            {
                persona = new Persona(new PlatformID(proxy.OldPlatformID), false, -1);
            }
            if (!m_members.Contains(persona))
            {
                m_members.Add(persona);
            }
            persona.BindToNetworkProxy(proxy);
        }

        private static Persona FindUnboundLocalPersona(string platformId)
        {
            PersonaManager manager = PersonaManager.Instance();
            for (int i = 0; i < manager.LocalPersonaCount; ++i)
            {
                Persona persona = manager.GetPersonaByIndex(i);
                if (persona.NetworkProxy == null && persona.PlatformID.Value == platformId)
                {
                    return persona;
                }
            }
            return null;
        }
    }
}
