using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game module of the players: the personas of this machine (the lead, signed in with the
    /// platform account, and the other local players), updated each frame, and the lobby of the
    /// game being played.
    /// </summary>
    public class PersonaManager : MonoBehaviour
    {
        private static PersonaManager s_instance = null;

        private readonly List<Persona> m_localPersonas = new List<Persona>();
        private readonly GameLobbyGroup m_gameLobby = new GameLobbyGroup();
        private readonly FrontendLobbyGroup m_frontendLobby = new FrontendLobbyGroup();
        private Persona m_leadPersona;

        public static PersonaManager Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The persona signed in with the platform account, or null before sign-in.
        /// </summary>
        public Persona LocalLeadPersona { get { return m_leadPersona; } }

        public int LocalPersonaCount { get { return m_localPersonas.Count; } }

        /// <summary>
        /// The persona of this machine the menus show: the lead, else the first local persona.
        /// </summary>
        public Persona GetLocalPersona()
        {
            return m_leadPersona != null ? m_leadPersona : GetPersonaByIndex(0);
        }

        /// <summary>
        /// The number of local personas (as GetPersonaByIndex counts them).
        /// </summary>
        public int GetPersonaCount()
        {
            return m_localPersonas.Count;
        }

        /// <summary>
        /// The local persona of that index (the lead first), or null.
        /// </summary>
        public Persona GetPersonaByIndex(int index)
        {
            return index >= 0 && index < m_localPersonas.Count ? m_localPersonas[index] : null;
        }

        /// <summary>
        /// True while the game window has focus, or when the boot settings allow input without it.
        /// </summary>
        public bool HasFocus
        {
            get { return Application.isFocused || (BootConfig.Instance != null && BootConfig.Instance.AllowInputWithoutFocus); }
        }

        public GameLobbyGroup GameLobby { get { return m_gameLobby; } }

        /// <summary>
        /// The party of the lead in the front end (its platform group).
        /// </summary>
        public FrontendLobbyGroup FrontendLobby { get { return m_frontendLobby; } }

        /// <summary>
        /// The platform id of the local lead: the boot settings' Steam id override when set, else
        /// the id of the Steam user.
        /// </summary>
        public static PlatformID ConstructLocalLeadPlatformId()
        {
            BootConfig config = BootConfig.Instance;
            if (config != null && !string.IsNullOrEmpty(config.SteamIDOverride))
            {
                return new PlatformID(config.SteamIDOverride);
            }
            return new PlatformID(Steamworks.SteamUser.GetSteamID().ToString());
        }

        /// <summary>
        /// Makes the lead persona (replacing the one before), playing with the device, and starts
        /// reading its cloud save and its platform account.
        /// </summary>
        public Persona NewLeadPersona(PlatformID platformId, InputProvider inputProvider)
        {
            if (m_leadPersona != null)
            {
                m_localPersonas.Remove(m_leadPersona);
                m_leadPersona.OnDestroy();
            }
            Persona lead = new Persona(platformId, true, -1);
            lead.SetLead(true);
            if (inputProvider != null)
            {
                lead.AddInputProvider(inputProvider);
            }
            m_localPersonas.Insert(0, lead);
            m_leadPersona = lead;
            lead.TriggerCloudLoad();
            lead.TriggerPlatformLoad();
            return lead;
        }

        /// <summary>
        /// Makes another local player (an NPC with a description index other than -1, or a guest
        /// named by it), playing with the device in local multiplayer.
        /// </summary>
        public Persona NewLocalPersona(PlatformID platformId, InputProvider inputProvider, int npcDescriptionIndex, bool isGuest = false)
        {
            Persona persona = new Persona(platformId, true, npcDescriptionIndex, isGuest);
            if (inputProvider != null)
            {
                persona.AddInputProvider(inputProvider, GameInputModule.eInputType.Multiplayer);
            }
            m_localPersonas.Add(persona);
            return persona;
        }

        /// <summary>
        /// Drops a local player other than the lead.
        /// </summary>
        public void RemoveLocalPersona(Persona persona)
        {
            if (persona != m_leadPersona && m_localPersonas.Remove(persona))
            {
                persona.OnDestroy();
            }
        }

        /// <summary>
        /// Drops every local persona, the lead too: the next lead is made afresh.
        /// </summary>
        public void Clean()
        {
            for (int i = 0; i < m_localPersonas.Count; ++i)
            {
                m_localPersonas[i].OnDestroy();
            }
            m_localPersonas.Clear();
            m_leadPersona = null;
        }

        /// <summary>
        /// Takes every device off the local multiplayer lists of the local personas, as when local
        /// play ends.
        /// </summary>
        public void ClearLocalInputProviders()
        {
            for (int i = 0; i < m_localPersonas.Count; ++i)
            {
                Persona persona = m_localPersonas[i];
                if (persona.InputCollector == null)
                {
                    continue;
                }
                List<InputProvider> providers = new List<InputProvider>(persona.InputCollector.GetLocalInputProviders());
                for (int j = 0; j < providers.Count; ++j)
                {
                    persona.RemoveInputProvider(providers[j], GameInputModule.eInputType.Multiplayer);
                }
            }
        }

        void Awake()
        {
            s_instance = this;
        }

        /// <summary>
        /// Each local persona updates, then sends its network-shared data to the host when it changed.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < m_localPersonas.Count; ++i)
            {
                m_localPersonas[i].Update();
                m_localPersonas[i].TriggerNetworkSync();
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < m_localPersonas.Count; ++i)
            {
                m_localPersonas[i].OnDestroy();
            }
            m_localPersonas.Clear();
            m_leadPersona = null;
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
