using System;
using Engine.UI;
using Gameplay;
using OnlineServices;
using OnlineServices.Contracts;

namespace UI
{
    /// <summary>
    /// The front end's server of online flows (sign-in, checks of the online session). Started at
    /// the title, a flow asks the web services for their status (the connection) and then signs
    /// the lead player in (the session); it is busy while its requests are in flight. A reset
    /// drops the answers still to come and goes back to before the start.
    /// </summary>
    public class UiServer
    {
        // Multiplayer: the automatic quit of a network game.
        private static UiServer s_instance = null;
        private AutoQuitReason m_autoQuitReason = AutoQuitReason.eNone;

        private readonly OnlineStatus m_connectionStatus = new OnlineStatus();
        private readonly OnlineStatus m_sessionStatus = new OnlineStatus();
        private bool m_started = false;
        private int m_requestsInFlight = 0;
        /// <summary>
        /// Counts the resets; an answer to a request made before the last reset is dropped.
        /// </summary>
        private int m_generation = 0;

        /// <summary>
        /// Why a network game was quit without the player asking.
        /// </summary>
        public enum AutoQuitReason
        {
            eNone,
            eGameHostHasQuit,
            eFEGroupLeadHasQuit,
        }

        /// <summary>
        /// The front end's server, made on first use.
        /// </summary>
        public static UiServer Instance()
        {
            if (s_instance == null)
            {
                s_instance = new UiServer();
            }
            return s_instance;
        }

        /// <summary>
        /// The reason of the last automatic quit, for the front end to tell the player; eNone when
        /// there was none.
        /// </summary>
        public AutoQuitReason PendingAutoQuitReason { get { return m_autoQuitReason; } }

        /// <summary>
        /// The network game ends without the player asking (the host or the group's leader quit):
        /// the reason is kept for the front end, and a level being played is left for it.
        /// </summary>
        public void TriggerNetworkAutoQuitGame(AutoQuitReason reason)
        {
            m_autoQuitReason = reason;
            Engine.GameStateManager states = Engine.GameStateManager.Instance();
            if (states != null && states.GetCurrentGameState() is Gameplay.GameStateLevel)
            {
                states.TriggerFromGame(Engine.GameStateManager.Error.Quit);
            }
        }

        /// <summary>
        /// Online once the web services answered that they are accessible.
        /// </summary>
        public OnlineStatus ConnectionStatus { get { return m_connectionStatus; } }

        /// <summary>
        /// Online once the lead player is signed in.
        /// </summary>
        public OnlineStatus SessionStatus { get { return m_sessionStatus; } }

        public bool IsOnline()
        {
            return m_connectionStatus.Status == OnlineStatus.StatusType.Online && m_sessionStatus.Status == OnlineStatus.StatusType.Online;
        }

        /// <summary>
        /// True before the first start and after a reset.
        /// </summary>
        public bool IsUninitialised()
        {
            return !m_started;
        }

        /// <summary>
        /// True while requests of a flow are in flight.
        /// </summary>
        public bool IsBusy()
        {
            return m_requestsInFlight > 0;
        }

        /// <summary>
        /// Starts the server for the lead player: the status check, then (signIn) the sign-in. The
        /// callback, when given, is called when the flow ends.
        /// </summary>
        public void TriggerStart(SimpleCallback onComplete, bool signIn)
        {
            m_started = true;
            RunFlow(onComplete, signIn);
        }

        /// <summary>
        /// Checks the connection again, and signs in when there is no session.
        /// </summary>
        public void TriggerCheck()
        {
            RunFlow(null, m_sessionStatus.Status != OnlineStatus.StatusType.Online);
        }

        /// <summary>
        /// Checks the connection, then signs the lead player in.
        /// </summary>
        public void TriggerSignInWithCheck(SimpleCallback onComplete = null)
        {
            RunFlow(onComplete, true);
        }

        /// <summary>
        /// Back to before the start: offline, nothing in flight, answers still to come dropped.
        /// </summary>
        public void TriggerReset()
        {
            m_started = false;
            ++m_generation;
            m_requestsInFlight = 0;
            m_connectionStatus.Status = OnlineStatus.StatusType.Offline;
            m_sessionStatus.Status = OnlineStatus.StatusType.Offline;
        }

        /// <summary>
        /// True when the server offers a special event: it has sent a playlist of the event lobby
        /// type and the current event.
        /// </summary>
        public bool IsEventActive()
        {
            GetCurrentEventResult currentEvent = Gameplay.Progression.ProgressionSystem.Instance().ConfigurationData.CurrentEvent;
            return IsPlaylistOffered(ELobbyType.Event) && currentEvent != null && currentEvent.CurrentEvent != null;
        }

        /// <summary>
        /// True when a ranked season runs: the server offers a ranked playlist.
        /// </summary>
        public bool IsSeasonActive()
        {
            return IsPlaylistOffered(ELobbyType.Ranked);
        }

        /// <summary>
        /// When the active season ends: the playlists carry no end, so a running season has not
        /// passed its end; without a season, the end has passed.
        /// </summary>
        public DateTime GetActiveSeasonEnd()
        {
            return IsSeasonActive() ? DateTime.MaxValue : DateTime.MinValue;
        }

        private static bool IsPlaylistOffered(ELobbyType lobbyType)
        {
            LevelLoadingContext context = LevelLoadingContext.Instance();
            GetPlaylistsResult playlists = context != null ? context.Playlists : null;
            if (playlists == null)
            {
                return false;
            }
            string type = lobbyType.ToString().ToLower();
            return playlists.Playlists.Exists(playlist => playlist.Type == type);
        }

        /// <summary>
        /// Asks for the web services' status; accessible, the connection is online and (signIn)
        /// the lead player signs in; else both the connection and the session are offline.
        /// </summary>
        private void RunFlow(SimpleCallback onComplete, bool signIn)
        {
            int generation = m_generation;
            ++m_requestsInFlight;
            ServerStatusService.GetServerStatus((success, error, details) =>
            {
                if (!Answered(generation))
                {
                    return;
                }
                bool accessible = success && details.ServerStatus.accessible;
                m_connectionStatus.Status = accessible ? OnlineStatus.StatusType.Online : OnlineStatus.StatusType.Offline;
                if (!accessible)
                {
                    m_sessionStatus.Status = OnlineStatus.StatusType.Offline;
                }
                if (accessible && signIn)
                {
                    SignIn(onComplete, generation);
                }
                else if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        private void SignIn(SimpleCallback onComplete, int generation)
        {
            ++m_requestsInFlight;
            Player.Persona lead = Player.PersonaManager.Instance().LocalLeadPersona;
            Account.SignIn(lead.PlatformID.Value, (success, error) =>
            {
                if (!Answered(generation))
                {
                    return;
                }
                m_sessionStatus.Status = success ? OnlineStatus.StatusType.Online : OnlineStatus.StatusType.Offline;
                if (success)
                {
                    GetPlaylists(generation);
                    GetCurrentEvent(generation);
                    FetchServerValues(generation);
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Asks for the playlists the server offers, which the level loading context keeps; busy
        /// until they are in.
        /// </summary>
        private void GetPlaylists(int generation)
        {
            ++m_requestsInFlight;
            PlaylistService.GetPlaylists(Account.SessionToken, (success, error, playlists) =>
            {
                if (!Answered(generation))
                {
                    return;
                }
                if (success)
                {
                    LevelLoadingContext.Instance().Playlists = playlists;
                }
            });
        }

        /// <summary>
        /// Asks for the special event running now, which the progression settings keep; busy until
        /// it is in.
        /// </summary>
        private void GetCurrentEvent(int generation)
        {
            ++m_requestsInFlight;
            EventService.GetCurrentEvent(Account.SessionToken, (success, error, currentEvent) =>
            {
                if (!Answered(generation))
                {
                    return;
                }
                if (success)
                {
                    Gameplay.Progression.ProgressionSystem.Instance().ConfigurationData.CurrentEvent = currentEvent;
                }
            });
        }

        /// <summary>
        /// Fetches the server-driven settings into ServerConfiguration, as part of the flow.
        /// </summary>
        private void FetchServerValues(int generation)
        {
            ++m_requestsInFlight;
            ServerConfigurationService.GetServerValues(Account.SessionToken, (success, error, values) =>
            {
                Answered(generation);
            });
        }

        /// <summary>
        /// An answer to a request of that generation came: one request fewer is in flight. False,
        /// and the answer is dropped, when a reset came after the request.
        /// </summary>
        private bool Answered(int generation)
        {
            if (generation != m_generation)
            {
                return false;
            }
            --m_requestsInFlight;
            return true;
        }

        public enum EFlow
        {
            None,
            SilentCheck,
        }
    }
}
