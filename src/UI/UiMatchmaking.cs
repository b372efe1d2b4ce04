using System;
using Engine.UI;
using Gameplay;
using Multiplayer;
using OnlineServices;
using OnlineServices.Contracts;
using Player;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The game module of matchmaking in the menus: it asks the matchmaking web service for a
    /// match of the lobby type and playlist chosen, and is busy until the service answers or the
    /// request is cancelled; it decides whether a match may be filled up with AI players.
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
        private RequestWrapper m_request;
        private MatchmakingResult m_result;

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

        /// <summary>
        /// True while matchmaking goes on: a request waits for the service, or the match it found
        /// is being joined.
        /// </summary>
        public bool IsBusy()
        {
            return m_request != null || m_result != null;
        }

        /// <summary>
        /// The match found by the last request; null while none.
        /// </summary>
        public MatchmakingResult Result { get { return m_result; } }

        /// <summary>
        /// Asks for a match: the lobby type and playlist go into the level loading context, and
        /// the lead's group (its front-end lobby, else the lead alone) enters matchmaking for the
        /// lobby type's queue with the playlist's rule set, ranked for ranked lobbies, at the
        /// lead's division.
        /// </summary>
        public void BeginMatchMaking(ELobbyType lobbyType, EPlaylistType playlistType)
        {
            LevelLoadingContext context = LevelLoadingContext.Instance();
            context.LobbyType = lobbyType;
            if (context.Playlists != null)
            {
                context.SetPlaylist(lobbyType, playlistType);
            }
            PersonaManager personas = PersonaManager.Instance();
            FrontendLobbyGroup group = personas.FrontendLobby;
            Persona lead = personas.LocalLeadPersona;
            string groupLobbyId = group.LobbyID != 0 ? group.LobbyID.ToString() : lead.PlatformID.Value;
            GameRuleSet ruleSet = (GameRuleSet)Enum.Parse(typeof(GameRuleSet), playlistType.ToString());
            RankingType ranking = lobbyType == ELobbyType.Ranked ? RankingType.Ranked : RankingType.NonRanked;
            m_result = null;
            m_request = Matchmaking.Matchmake(Account.SessionToken, groupLobbyId, personas.GameLobby.LobbyID.ToString(), lobbyType.ToString(), ruleSet, ranking,
                Math.Max(1, group.MemberCount), lead.GetDAO<DAOPlayerSeason>().Division, false, HostAssignmentType.Default, TimeoutOverrideType.Default, OnMatchmakingResult);
        }

        /// <summary>
        /// Stops matchmaking: the request waiting is dropped and the service told, then the
        /// callback (when given) is called. Once a match has been found it is being joined and
        /// cannot be cancelled (false) unless forced.
        /// </summary>
        public bool TriggerMatchmakingCancel(SimpleCallback onCancelled = null, bool force = false)
        {
            if (m_result != null && !force)
            {
                return false;
            }
            m_result = null;
            if (m_request != null)
            {
                m_request.Cancel();
                m_request = null;
                Matchmaking.CancelMatchmaking((success, error) =>
                {
                    if (onCancelled != null)
                    {
                        onCancelled();
                    }
                });
            }
            else if (onCancelled != null)
            {
                onCancelled();
            }
            return true;
        }

        /// <summary>
        /// Forgets the last matchmaking (its request and its match).
        /// </summary>
        public void Reset()
        {
            m_request = null;
            m_result = null;
        }

        private void OnMatchmakingResult(bool success, string error, MatchmakingResult details)
        {
            m_request = null;
            m_result = success ? details : null;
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
