using Gameplay;
using Multiplayer;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The game module of matchmaking in the menus; it decides whether a match may be filled up
    /// with AI players.
    /// </summary>
    public class UiMatchmaking : MonoBehaviour
    {
        private static UiMatchmaking s_instance = null;

        /// <summary>
        /// The UDP port of LAN discovery (UNET's default).
        /// </summary>
        [SerializeField]
        private int m_lanDiscoveryPort = 47777;
        private IServerBrowserProvider m_serverBrowser;

        public static UiMatchmaking Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// True when a match may start with a single player and AI players: never with AI turned
        /// off in the boot settings, in ranked matches only when the boot settings allow AI there.
        /// </summary>
        public bool GetAllowSinglePlayer()
        {
            BootConfig config = BootConfig.Instance;
            if (config != null && !config.EnableAI)
            {
                return false;
            }
            if (LevelLoadingContext.Instance().LobbyType == ELobbyType.Ranked)
            {
                return config != null && config.RankedMatchingAlllowsAi;
            }
            return true;
        }

        /// <summary>
        /// Where matchmaking advertises and finds games: with the boot settings' LAN matchmaking,
        /// the LAN browser (made on first use); null otherwise, as games are then matched by the
        /// matchmaking web service.
        /// </summary>
        public IServerBrowserProvider ServerBrowser
        {
            get
            {
                if (m_serverBrowser == null && BootConfig.Instance != null && BootConfig.Instance.UseLANMatchmaking)
                {
                    m_serverBrowser = new ServerBrowserProvider_LAN(m_lanDiscoveryPort);
                }
                return m_serverBrowser;
            }
        }

        void Awake()
        {
            s_instance = this;
        }

        /// <summary>
        /// The server browser drops the games it has not heard from lately.
        /// </summary>
        void Update()
        {
            if (m_serverBrowser != null)
            {
                m_serverBrowser.Update(Time.deltaTime);
            }
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
