using System.Collections.Generic;
using Multiplayer;

namespace Player
{
    /// <summary>
    /// The players of the game being played over the network, each bound to the network proxy that
    /// stands for it.
    /// </summary>
    public class GameLobbyGroup
    {
        private readonly List<Persona> m_members = new List<Persona>();

        public int MemberCount { get { return m_members.Count; } }

        public Persona GetMemberByArrayIndex(int index)
        {
            return m_members[index];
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
