using System;
using System.Collections.Generic;
using System.Linq;
using Engine.UI;
using Gameplay;
using Multiplayer;
using OnlineServices;
using OnlineServices.Contracts;
using Player;
using Steam;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The game module of matchmaking in the menus: it makes the game lobby, asks the matchmaking
    /// web service for a match of the lobby type and playlist chosen, and is busy until the service
    /// answers or the request is cancelled, then while the match found is being joined. The lead of
    /// the host group hosts the match and registers it with its players; the others join the host's
    /// game lobby, as does a group given a game in progress. It decides whether a match may be filled
    /// up with AI players.
    /// </summary>
    public class UiMatchmaking : MonoBehaviour
    {
        private static UiMatchmaking s_instance = null;

        /// <summary>
        /// The UDP port of LAN discovery (UNET's default).
        /// </summary>
        [SerializeField]
        private int m_lanDiscoveryPort = 47777;
        /// <summary>
        /// How long LAN matchmaking listens for a game before it hosts its own (seconds; games
        /// broadcast every second).
        /// </summary>
        [SerializeField]
        private float m_lanSearchTime = 2f;
        private string m_lanGameType;
        private float m_lanSearchEnd;
        private IServerBrowserProvider m_serverBrowser;
        private RequestWrapper m_request;
        private MatchmakingResult m_result;
        private string m_groupLobbyId;
        private string m_gameType;
        private GameRuleSet m_ruleSet;
        private RankingType m_ranking;
        private float m_matchmakingStart;
        private bool m_creatingGameLobby;
        private bool m_joiningGame;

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
            return m_request != null || m_result != null || m_creatingGameLobby || m_lanSearchEnd > 0;
        }

        /// <summary>
        /// The match found by the last request; null while none.
        /// </summary>
        public MatchmakingResult Result { get { return m_result; } }

        /// <summary>
        /// Asks for a match: the lobby type and playlist go into the level loading context, the
        /// game lobby is made, then the lead's group (its front-end lobby, else the lead alone,
        /// whose players carry that group's id) enters matchmaking with the game lobby's id, for
        /// the lobby type's queue with the playlist's rule set, ranked for ranked lobbies, at the
        /// lead's division. With LAN matchmaking the LAN is searched for a game of that lobby type
        /// and playlist instead (Update).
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
            lead.GetDAO<DAOLobby>().FELobbyGroupID = group.LobbyID != 0 ? group.LobbyID : lead.PlatformID.ToULong();
            GameRuleSet ruleSet = (GameRuleSet)Enum.Parse(typeof(GameRuleSet), playlistType.ToString());
            RankingType ranking = lobbyType == ELobbyType.Ranked ? RankingType.Ranked : RankingType.NonRanked;
            int groupSize = Math.Max(1, group.MemberCount);
            int division = lead.GetDAO<DAOPlayerSeason>().Division;
            m_result = null;
            m_groupLobbyId = groupLobbyId;
            m_gameType = lobbyType.ToString();
            m_ruleSet = ruleSet;
            m_ranking = ranking;
            m_matchmakingStart = Time.realtimeSinceStartup;
            m_creatingGameLobby = true;
            SteamGroupInstance gameGroup = Groups_Steam.Instance().GameGroup;
            gameGroup.LeaveAndDestroyGroupImmediately(null);
            gameGroup.CreateGroupIfNecessary((error, gameLobby) =>
            {
                if (!m_creatingGameLobby)
                {
                    return;
                }
                m_creatingGameLobby = false;
                if (error != null)
                {
                    MPDebug.LogWarning("Matchmaking could not make the game lobby: " + error);
                    return;
                }
                if (ServerBrowser != null)
                {
                    m_lanGameType = lobbyType + "/" + playlistType;
                    m_lanSearchEnd = Time.realtimeSinceStartup + m_lanSearchTime;
                    ServerBrowser.StartGameSearch(m_lanGameType);
                    return;
                }
                m_request = Matchmaking.Matchmake(Account.SessionToken, groupLobbyId, gameLobby.GetLobbyID().ToString(), m_gameType, ruleSet, ranking,
                    groupSize, division, false, HostAssignmentType.Default, TimeoutOverrideType.Default, OnMatchmakingResult);
            });
        }

        /// <summary>
        /// Stops matchmaking: the request waiting is dropped and the service told, the game lobby
        /// (with a game being joined) is left, then the callback (when given) is called. Once a
        /// match has been found it is being joined and cannot be cancelled (false) unless forced.
        /// </summary>
        public bool TriggerMatchmakingCancel(SimpleCallback onCancelled = null, bool force = false)
        {
            if (m_result != null && !force)
            {
                return false;
            }
            m_result = null;
            m_creatingGameLobby = false;
            m_joiningGame = false;
            if (m_lanSearchEnd > 0)
            {
                m_lanSearchEnd = 0;
                m_serverBrowser.StopGameSearch();
            }
            GetComponent<MMNetworkManager>().LeaveGame(false);
            Groups_Steam.Instance().GameGroup.LeaveAndDestroyGroupImmediately(null);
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
            m_creatingGameLobby = false;
            m_joiningGame = false;
            m_lanSearchEnd = 0;
        }

        /// <summary>
        /// An answer with an error ends matchmaking, and its game lobby is left. A match found is
        /// hosted by the lead of the host group, who registers it; the other groups join the host's
        /// game lobby. A game in progress is joined on the team given (1-based).
        /// </summary>
        private void OnMatchmakingResult(bool success, string error, MatchmakingResult details)
        {
            m_request = null;
            if (!success || details.Error != null)
            {
                MPDebug.LogWarning("Matchmaking ended without a match: " + (success ? details.Error : error));
                Groups_Steam.Instance().GameGroup.LeaveAndDestroyGroupImmediately(null);
                return;
            }
            m_result = details;
            PersonaManager personas = PersonaManager.Instance();
            if (details.InProgressGameToJoin != null)
            {
                for (int i = 0; i < personas.GetPersonaCount(); ++i)
                {
                    personas.GetPersonaByIndex(i).GetDAO<DAOLobby>().TeamChoice = (TeamManager.TeamID)(details.InProgressGameToJoin.Team - 1);
                }
                JoinMatch(Convert.ToUInt64(details.InProgressGameToJoin.GameLobbyId));
                return;
            }
            MatchmakingGroup host = details.Groups.Find(group => group.IsHost);
            bool leadsGroup = personas.FrontendLobby.LobbyID == 0 || personas.FrontendLobby.IsLobbyLeader(personas.LocalLeadPersona.PlatformID);
            if (host.GroupLobbyId == m_groupLobbyId && leadsGroup)
            {
                HostMatch(details);
                RegisterHostedGame(details);
            }
            else
            {
                JoinMatch(Convert.ToUInt64(host.GameLobbyId));
            }
        }

        /// <summary>
        /// The playlist gives the match its mode and level, the game lobby opens, the network game
        /// is hosted in it and the match is launched.
        /// </summary>
        private void HostMatch(MatchmakingResult result)
        {
            SteamGroupInstance gameGroup = Groups_Steam.Instance().GameGroup;
            LevelLoadingContext context = LevelLoadingContext.Instance();
            context.SetGameModeAndLevelBasedOnPlaylist();
            PersonaManager.Instance().GameLobby.ActivateLobby(null, gameGroup.LobbyID, true);
            GetComponent<MMNetworkManager>().StartHostGame(gameGroup);
            m_result = null;
            context.LaunchPlaylistAsHost(result);
        }

        /// <summary>
        /// Tells the matchmaking service the game hosted, its teams' sizes and its players, so that
        /// later groups of its type may join it.
        /// </summary>
        private void RegisterHostedGame(MatchmakingResult result)
        {
            GameLobbyGroup gameLobby = PersonaManager.Instance().GameLobby;
            List<string> players = new List<string>();
            for (int i = 0; i < gameLobby.MemberCount; ++i)
            {
                if (!gameLobby.GetMemberByArrayIndex(i).IsNPC)
                {
                    players.Add(gameLobby.GetMemberByArrayIndex(i).PlatformID.Value);
                }
            }
            Matchmaking.RegisterActiveGameWithPlayers(Account.SessionToken, result.RaceKey, PersonaManager.Instance().LocalLeadPersona.PlatformID.Value, gameLobby.LobbyID.ToString(),
                m_gameType, m_ruleSet, m_ranking, result.Groups.Where(group => group.Team == 1).Sum(group => group.GroupSize), result.Groups.Where(group => group.Team == 2).Sum(group => group.GroupSize),
                (int)(Time.realtimeSinceStartup - m_matchmakingStart), players);
        }

        /// <summary>
        /// Joins the host's game lobby, then its network game; the match is launched once the host
        /// has added the lead player (Update).
        /// </summary>
        private void JoinMatch(ulong gameLobbyId)
        {
            Groups_Steam.Instance().GameGroup.JoinGroup(gameLobbyId, (error, gameGroup) =>
            {
                if (error != null)
                {
                    MPDebug.LogWarning("Joining the match's game lobby failed: " + error);
                    m_result = null;
                    return;
                }
                PersonaManager.Instance().GameLobby.ActivateLobby(null, gameGroup.GetLobbyID(), true);
                GetComponent<MMNetworkManager>().StartClientGame(gameGroup);
                m_joiningGame = true;
            });
        }

        /// <summary>
        /// LAN matchmaking joins the first game of its type that it hears (the description names
        /// its game lobby); none heard in the search time, it hosts its own game, advertised with
        /// its type, game lobby and players while this machine leads its game lobby.
        /// </summary>
        private void SearchLan()
        {
            IAvailableGame found = m_serverBrowser.GetAvailableGames().Find(game => game.Description.StartsWith(m_lanGameType + " "));
            if (found == null && Time.realtimeSinceStartup < m_lanSearchEnd)
            {
                return;
            }
            m_lanSearchEnd = 0;
            m_serverBrowser.StopGameSearch();
            SteamGroupInstance gameGroup = Groups_Steam.Instance().GameGroup;
            MatchmakingGroup host = new MatchmakingGroup { IsHost = true };
            host.GroupLobbyId = found != null ? found.Host : m_groupLobbyId;
            host.GameLobbyId = found != null ? found.Description.Split(' ')[1] : gameGroup.LobbyID.ToString();
            m_result = new MatchmakingResult { Groups = new List<MatchmakingGroup> { host } };
            if (found != null)
            {
                JoinMatch(Convert.ToUInt64(host.GameLobbyId));
                return;
            }
            m_serverBrowser.StartAdvertisingGame(null, LanDescription(gameGroup), m_lanGameType);
            gameGroup.OnGroupMembersChanged += OnLanGameMembersChanged;
            HostMatch(m_result);
        }

        private string LanDescription(SteamGroupInstance gameGroup)
        {
            return m_lanGameType + " " + gameGroup.LobbyID + " " + gameGroup.GetGroupMembers().Count + "/" + Groups_Steam.c_gameGroupMaxMembers;
        }

        private void OnLanGameMembersChanged()
        {
            SteamGroupInstance gameGroup = Groups_Steam.Instance().GameGroup;
            if (gameGroup.GetMembershipStatus() == GroupState.IsLeader)
            {
                m_serverBrowser.UpdateBroadcastData(LanDescription(gameGroup));
            }
            else
            {
                gameGroup.OnGroupMembersChanged -= OnLanGameMembersChanged;
                m_serverBrowser.StopAdvertisingGame();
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
            if (m_lanSearchEnd > 0)
            {
                SearchLan();
            }
            Persona lead = PersonaManager.Instance().LocalLeadPersona;
            if (m_joiningGame && lead != null && lead.NetworkProxy != null)
            {
                m_joiningGame = false;
                m_result = null;
                LevelLoadingContext.Instance().LaunchPlaylistAsClient();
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
