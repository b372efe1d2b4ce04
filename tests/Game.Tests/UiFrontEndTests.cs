/*
 * Drives the front end against an online server fixture and a Steam session, covering the title
 * page, Home badges, rankings, the Play tiles, sign-in, matchmaking and hosting or joining
 * networked matches. The fixture's server is shared by every test in the class, so the constructor
 * points the service port at it and clears its matchmaking state. Network tests add a remote Steam
 * user in m_other: SendFromOther frames and sends messages as that user, ReceivedAtOther drains
 * and unpacks what this machine sent to it, and Read pulls out one message by type and order. LAN
 * tests add a discovery peer on a free UDP port.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using Engine;
using Engine.Audio;
using Engine.DataAccessSystem;
using Engine.UI;
using Gameplay;
using Gameplay.Progression;
using Multiplayer;
using Multiplayer.ControlSignals;
using OnlineServer;
using OnlineServices;
using OnlineServices.Contracts;
using Player;
using Steam;
using Steamworks;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Xunit;
using ELobbyType = Gameplay.ELobbyType;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    /// <summary>
    /// One server fixture serves all tests here, so state the tests change on it must be reset or
    /// restored.
    /// </summary>
    public class UiFrontEndTests : PlayerTest, IClassFixture<OnlineServerFixture>
    {
        private readonly WebServer m_server;

        /// <summary>
        /// The port and the server state are reset for every test, since the fixture's server keeps
        /// games, queues and the event failure flag between tests.
        /// </summary>
        public UiFrontEndTests(OnlineServerFixture fixture)
        {
            m_server = fixture.Server;
            ServiceURLs.Port = m_server.Port;
            m_server.Matchmaking.ActiveGames.Clear();
            m_server.CurrentEventFails = false;
        }

        private static MenuSystem Menus { get { return MenuSystem.Instance(); } }
        private static UiServer Server { get { return UiServer.Instance(); } }

        /// <summary>
        /// Each key is pressed and released before a single frame runs, so one frame sees a full
        /// tap; keys are taken in order, one frame apiece.
        /// </summary>
        private static void Press(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                Input.PressKey(key);
                Input.ReleaseKey(key);
                RunFrames(1);
            }
        }

        /// <summary>
        /// Marks the run as launched through Steam; the session test shows sign-in stays offline
        /// without it.
        /// </summary>
        private static void LaunchThroughSteam()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            Assert.True(Steam.SteamModule.BootCheck());
        }

        /// <summary>
        /// The platform id "1001" is what the rankings row and the registered game entries are
        /// checked against.
        /// </summary>
        private static Persona Lead()
        {
            return Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());
        }

        /// <summary>
        /// Starts the server connection, pumps until it is idle and requires it to be online.
        /// </summary>
        private static Persona OnlineLead()
        {
            Persona lead = Lead();
            LaunchThroughSteam();
            Server.TriggerStart(null, true);
            Pump(() => !Server.IsBusy());
            Assert.True(Server.IsOnline());
            return lead;
        }

        /// <summary>
        /// Return on the title page: the lead is made and signed in, and Home opens.
        /// </summary>
        private static Persona FromTitleSignedIn()
        {
            LaunchThroughSteam();
            Press(KeyCode.Return);
            // Waits for Home and for the server to finish, so the lead returned is signed in.
            Pump(() => Menus.ActivePage is MP_Home && !Server.IsBusy());
            return Personas.LocalLeadPersona;
        }

        private static string PopupBody()
        {
            return PopupSystem.Instance().OpenPopup.Trigger.BodyKey;
        }

        [Fact]
        public void TheTitleResetsOnEnteringThenAStartPressMakesTheLeadAndGoesHomeOnceSignedIn()
        {
            // The pad becomes input provider 1, which the lead is expected to pick up at the
            // title.
            Input.ConnectJoystick("Pad");
            RunFrames(1);
            InputProvider pad = GameInputModule.Instance().AllInputProviders[1];
            Lead();
            Menus.Forward(MP_Home.c_pageId);
            // A lead, Home, a queued quit popup and a started server are set up so that going back
            // shows the title clears all of them.
            PopupSystem.Trigger(PopupSystem.Instance().QuitToDesktopTrigger);
            Server.TriggerStart(null, false);
            Menus.Back();

            MP_PressStart title = Assert.IsType<MP_PressStart>(Menus.ActivePage);
            Assert.Null(Personas.LocalLeadPersona);
            Assert.False(PopupSystem.Instance().IsPopupOpenOrQueued());
            Assert.True(Server.IsUninitialised() && !Server.IsBusy());
            Assert.Equal(MusicType.Boot, AudioSystem.Instance().m_musicManager.CurrentMusic);
            Assert.True(AudioSystem.Instance().m_flowManager.IsFlowActive(FlowType.PressStartScreen));

            LaunchThroughSteam();
            Press(KeyCode.Return);
            Persona lead = Personas.LocalLeadPersona;
            // Return came from the keyboard, so it is the last valid input, yet the connected pad
            // is attached to the lead as well.
            Assert.Same(Keyboard(), lead.InputCollector.LastValidInput);
            Assert.True(lead.HasInputProvider(pad));
            Assert.True(title.m_objectPressStart.activeSelf);
            Assert.True(Server.IsBusy() && !Server.IsUninitialised());
            // While signing in, the press-start object and the spinner stay up and the server is
            // busy.
            Assert.True(OverlaySystem.Instance().IsPageOpen(OP_Spinner.c_pageId));

            Pump(() => Menus.ActivePage is MP_Home);
            Assert.True(Server.IsOnline());
            Assert.False(title.m_objectPressStart.activeSelf);
            Assert.False(OverlaySystem.Instance().IsPageOpen(OP_Spinner.c_pageId));
            Assert.Equal(MusicType.FrontEnd, AudioSystem.Instance().m_musicManager.CurrentMusic);
            Assert.True(AudioSystem.Instance().m_flowManager.IsFlowActive(FlowType.FrontEnd));
        }

        [Fact]
        public void HomeBadgesSplitTheNewUnlocksAndCountTheBoxes()
        {
            ProgressionProperties progression = GameAssetSystem.GetAsset<ProgressionProperties>();
            // Two unlock ids, one per reward type, so moving the new unlock from one to the other
            // moves the badge from Garage to Player Info.
            progression.Unlocks.Add(new Progression.UnlockDescription("car", Progression.Shared.ERewardType.Vehicle));
            progression.Unlocks.Add(new Progression.UnlockDescription("title", Progression.Shared.ERewardType.PlayerTitle));
            Persona lead = Lead();
            lead.GetDAO<DAOPlayerUnlocks>().NewUnlocks.Add("car");
            lead.GetDAO<DAOPlayerProgression>().Boxes = 100;

            Menus.Forward(MP_Home.c_pageId);
            MP_Home home = (MP_Home)Menus.ActivePage;
            Assert.True(home.m_buttonGarage.m_notification.activeSelf && home.m_buttonLootBoxes.m_notification.activeSelf);
            Assert.False(home.m_buttonPlayerInfo.m_notification.activeSelf);
            Assert.False(home.m_buttonPlay.m_notification.activeSelf || home.m_buttonRankings.m_notification.activeSelf || home.m_buttonSettings.m_notification.activeSelf || home.m_buttonQuit.m_notification.activeSelf);
            // 100 boxes has three digits, so the three-digit counter shows.
            Assert.True(home.m_lootBoxThreeDigits.activeSelf && !home.m_lootBoxTwoDigits.activeSelf);
            Assert.True(home.m_panelLarge.activeSelf && !home.m_panelSmall.activeSelf && home.m_buttonQuit.gameObject.activeSelf);
            Assert.False(home.m_buttonDebug.gameObject.activeSelf);

            lead.GetDAO<DAOPlayerUnlocks>().NewUnlocks[0] = "title";
            lead.GetDAO<DAOPlayerProgression>().Boxes = 0;
            // Going forward and back re-enters Home, which recomputes the badges from the changed
            // unlock and zero boxes.
            Menus.Forward(MP_Play.c_pageId);
            Menus.Back();
            Assert.False(home.m_buttonGarage.m_notification.activeSelf || home.m_buttonLootBoxes.m_notification.activeSelf);
            Assert.True(home.m_buttonPlayerInfo.m_notification.activeSelf);
        }

        [Fact]
        public void HomesPlayerInfoAndSettingsOpenTheProfileAndTheControlSettings()
        {
            Lead();
            Menus.Forward(MP_Home.c_pageId);
            // Four steps down from Play reach Player Info; after Escape the cursor stays there, so
            // one more step reaches Settings.
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
            Assert.IsType<MP_Player_Profile>(Menus.ActivePage);
            Press(KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return);
            Assert.IsType<MP_Settings_Controls>(Menus.ActivePage);
        }

        [Fact]
        public void OnlineRankingsShowTheLeadsRankAndTheElitePageAndBackReturnsHome()
        {
            OnlineLead();
            bool added = false;
            // Gives the signed-in lead 40 points on the server and waits for the callback before
            // opening the rankings.
            GameProgression.AddPoints(new AddPointsParams() { SessionToken = Account.SessionToken, Points = 40 }, (success, error, result) => added = success);
            Pump(() => added);
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
            MP_Rankings_Your_Rank rankings = Assert.IsType<MP_Rankings_Your_Rank>(Menus.ActivePage);
            Pump(() => rankings.m_rank.text != "" && rankings.m_eliteRows[0].gameObject.activeSelf);
            // The elite row is rank, platform id and points, two spaces apart.
            Assert.Equal(new[] { "1", "40", "1  1001  40" }, new[] { rankings.m_rank.text, rankings.m_points.text, rankings.m_eliteRows[0].text });
            Assert.False(rankings.m_eliteRows[1].gameObject.activeSelf);
            Press(KeyCode.Escape);
            Assert.IsType<MP_Home>(Menus.ActivePage);
        }

        [Fact]
        public void HomeSignsInFromItsOfflineActionsAndBackCancelsMatchmakingThroughThePopup()
        {
            Input.ConnectJoystick("Pad");
            RunFrames(1);
            Persona lead = Lead();
            lead.AddInputProvider(GameInputModule.Instance().AllInputProviders[1]);
            Menus.Forward(MP_Home.c_pageId);
            MP_Home home = (MP_Home)Menus.ActivePage;
            RunFrames(1);
            // Before sign-in, Home shows the offline action set.
            Assert.Equal("offline", home.CurrentActions.m_name);

            LaunchThroughSteam();
            // The pad button taken from the offline action set starts sign-in.
            Press((KeyCode)353);
            Pump(() => Server.IsOnline());
            RunFrames(1);
            Assert.Equal(UiPage.c_defaultActions, home.CurrentActions.m_name);

            UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Race);
            // The server's queue holds this group, so cancelling can be checked against it.
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            Press(KeyCode.Escape);
            // Escape while matchmaking asks, by popup, whether to cancel and go back to the title;
            // Return accepts.
            Assert.Equal("lng_error_CancelMatchmakingToPressStart", PopupBody());
            Press(KeyCode.Return);
            Assert.IsType<MP_PressStart>(Menus.ActivePage);
            Assert.False(UiMatchmaking.Instance().IsBusy());
            // The cancel reaches the server too and removes the waiting group.
            Pump(() => m_server.Matchmaking.WaitingGroups == 0);
        }

        [Fact]
        public void TheKeyboardsYConnectsFromHomeAndTheSignInFetchesTheServerSettings()
        {
            // Configuration starts empty, so the value read later can only have come from sign-in.
            ServerConfiguration.Initialise(new ServerValues() { Entries = new System.Collections.Generic.List<GameConfigEntry>() });
            m_server.SetValue("Config_DLCSkin1Available_Steam", 1);
            Lead();
            Menus.Forward(MP_Home.c_pageId);
            LaunchThroughSteam();
            // Y on Home starts the online sign-in, which also fetches the server's configuration
            // values.
            Press(KeyCode.Y);
            Pump(() => Server.IsOnline() && !Server.IsBusy());
            int value;
            Assert.True(ServerConfiguration.GetValue(ServerConfiguration.KnowValues.Config_DLCSkin1Available_Steam, out value) && value == 1);
        }

        [Fact]
        public void PlayStartsMatchmakingFromTheSelectedTileAndFallsBackToSkirmishWhenTheConnectionGoes()
        {
            OnlineLead();
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return);
            MP_Play play = Assert.IsType<MP_Play>(Menus.ActivePage);
            // When online, Play's cursor starts on Quick Play and the ranked and event tiles are
            // enabled.
            Assert.Same(play.m_buttonQuickPlay, play.CurrentSelectable);
            Assert.True(play.m_buttonRankedPlay.interactable && play.m_buttonRankedPlay.m_buttonRace.interactable && play.m_buttonSpecialEvent.interactable);

            Press(KeyCode.Return);
            Assert.True(UiMatchmaking.Instance().IsBusy());
            Assert.Equal(ELobbyType.Quick, LevelLoadingContext.Instance().LobbyType);
            // Quick Play loads the quick, random playlist whose first level is Track1.
            Assert.Equal(new[] { "quick", "random", "Track1" }, new[] { LevelLoadingContext.Instance().CurrentPlaylist.Type, LevelLoadingContext.Instance().CurrentPlaylist.SubType, LevelLoadingContext.Instance().CurrentPlaylist.Levels[0] });
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            Assert.True(UiMatchmaking.Instance().TriggerMatchmakingCancel());

            // Dropping the connection moves the cursor to Skirmish, disables Quick Play and, a
            // frame later, swaps in the offline actions.
            Server.TriggerReset();
            Assert.Same(play.m_buttonSkirmish, play.CurrentSelectable);
            Assert.False(play.m_buttonQuickPlay.interactable);
            RunFrames(1);
            Assert.Equal("offline", play.CurrentActions.m_name);
            Menus.Back();
        }

        [Fact]
        public void AFailedCurrentEventRequestGreysTheSpecialEventTile()
        {
            // The server answers the current event request with a failure from here on.
            m_server.CurrentEventFails = true;
            FromTitleSignedIn();
            Press(KeyCode.Return);
            MP_Play play = Assert.IsType<MP_Play>(Menus.ActivePage);
            Assert.True(play.m_buttonQuickPlay.interactable);
            Assert.False(play.m_buttonSpecialEvent.interactable);
        }

        [Fact]
        public void SkirmishWaitsForTheTutorialThenClearsThePlaylistAndGoesToLocalSignIn()
        {
            Persona lead = Lead();
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return);
            MP_Play play = Assert.IsType<MP_Play>(Menus.ActivePage);
            // Offline, Play's cursor starts on Skirmish.
            Assert.Same(play.m_buttonSkirmish, play.CurrentSelectable);

            Press(KeyCode.Return);
            // Without the tutorial done, Skirmish opens the tutorial popup instead; Escape
            // dismisses it.
            Assert.True(PopupSystem.Instance().IsPopupOpenOrQueued(play.m_popupTriggerTutorial));
            Press(KeyCode.Escape);
            Assert.False(PopupSystem.Instance().IsPopupOpenOrQueued());

            lead.GetDAO<DAOPlayerProgression>().TutorialComplete = true;
            // A playlist is set so that its clearing by Skirmish can be seen.
            LevelLoadingContext.Instance().CurrentPlaylist = new Playlist();
            Press(KeyCode.Return);
            Assert.True(Menus.GetPageIsActiveOrInHistory(MP_Local_Play_Sign_In.c_pageId));
            Assert.Null(LevelLoadingContext.Instance().CurrentPlaylist);
        }

        [Fact]
        public void TheSessionNeedsTheSteamLaunchResetDropsLateAnswersAndEventsComeFromThePlaylists()
        {
            Lead();
            Server.TriggerStart(null, true);
            Pump(() => !Server.IsBusy());
            // Without the Steam launch flag the connection comes up but the session stays offline.
            Assert.Equal(OnlineStatus.StatusType.Online, Server.ConnectionStatus.Status);
            Assert.Equal(OnlineStatus.StatusType.Offline, Server.SessionStatus.Status);

            LaunchThroughSteam();
            // With the flag set, a check completes the session.
            Server.TriggerCheck();
            Pump(() => !Server.IsBusy());
            Assert.True(Server.IsOnline());

            Server.TriggerReset();
            Server.TriggerStart(null, true);
            Server.TriggerReset();
            // Start is issued between two resets; the sleep lets the server's answer arrive, and
            // the frames show it was dropped, with the server still uninitialised.
            Thread.Sleep(300);
            RunFrames(3);
            Assert.True(Server.IsUninitialised() && !Server.IsBusy() && !Server.IsOnline());

            // An unused port, so the connection attempt fails and reports offline.
            ServiceURLs.Port = FreePort();
            Server.TriggerStart(null, true);
            Pump(() => !Server.IsBusy());
            Assert.Equal(OnlineStatus.StatusType.Offline, Server.ConnectionStatus.Status);

            // With no playlists both event and season report active; once the playlists hold only
            // an event, the season is inactive and has no end date.
            Assert.True(Server.IsEventActive() && Server.IsSeasonActive());
            LevelLoadingContext.Instance().Playlists = new GetPlaylistsResult();
            LevelLoadingContext.Instance().Playlists.Playlists.Add(new Playlist() { Type = "event" });
            Assert.True(Server.IsEventActive());
            Assert.False(Server.IsSeasonActive());
            Assert.Equal(DateTime.MinValue, Server.GetActiveSeasonEnd());
        }

        /// <summary>
        /// Lobby data key under which the host lists approved members, each id followed by ":".
        /// </summary>
        private const string c_approved = "HostConfirmedMembers";
        /// <summary>
        /// The remote Steam user the network tests talk through; set by the helper or test that
        /// needs it.
        /// </summary>
        private SteamRemoteUser m_other;

        /// <summary>
        /// This machine's Steam id, used as the packet target and in the host's approval list.
        /// </summary>
        private static CSteamID Self { get { return SteamUser.GetSteamID(); } }

        /// <summary>
        /// Quick Play from Play, while the other machine's group waits in the same queue with its game lobby.
        /// </summary>
        private MatchmakingResult QuickPlayAgainstOther(string otherGameLobby, bool otherFirst)
        {
            MatchmakingResult result = null;
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return);
            // This machine queues first when otherFirst is false; otherwise the other's request
            // goes in first and Quick Play is pressed only once it waits on the server.
            if (!otherFirst)
            {
                Press(KeyCode.Return);
                Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            }
            // The other group asks for a non-ranked random quick match under its own game lobby;
            // its callback result is what this method returns.
            Matchmaking.Matchmake(Account.SessionToken, "other", otherGameLobby, "Quick", GameRuleSet.Random, RankingType.NonRanked, 1, 0, false,
                HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => result = details);
            if (otherFirst)
            {
                Pump(() => m_server.Matchmaking.WaitingGroups == 1);
                Press(KeyCode.Return);
            }
            Pump(() => result != null);
            return result;
        }

        /// <summary>
        /// This machine hosts a quick match, which the other machine's player joins.
        /// </summary>
        private ulong HostWithOther()
        {
            OnlineLead();
            // This machine queues first and then hosts the matched game.
            QuickPlayAgainstOther("2", false);
            // Registered before the test ends, so that the next test's stand-in offers no stale game.
            Pump(() => GameStateManager.Instance().InGame && m_server.Matchmaking.ActiveGames.Count == 1);
            ulong gameLobby = Groups_Steam.Instance().GameGroup.LobbyID;
            // The remote user joins the hosted game lobby, announces itself ready and asks to add
            // its player, with two frames on each side to process.
            m_other = SteamHost.AddRemoteUser("Other");
            m_other.JoinLobby(new CSteamID(gameLobby));
            RunFrames(2);
            SendFromOther(MsgType.Ready, new EmptyMessage());
            SendFromOther(MsgType.AddPlayer, AddPlayer(m_other.SteamID.ToString()));
            RunFrames(2);
            return gameLobby;
        }

        private static AddPlayerMessage AddPlayer(string platformId)
        {
            NetworkWriter writer = new NetworkWriter();
            // The new, old and parent ids are all the same platform id, and -1 is passed as the
            // NPC index.
            new MMNetworkProxy.CreationParams { m_newPlatformId = platformId, m_oldPlatformId = platformId, m_parentPlatformId = platformId, m_npcDescriptionIndex = -1 }.Serialize(writer);
            byte[] data = writer.ToArray();
            return new AddPlayerMessage { msgData = data, msgSize = data.Length };
        }

        /// <summary>
        /// The other machine sends a message to this one over the P2P transport.
        /// </summary>
        private void SendFromOther(short msgType, MessageBase message)
        {
            // Frame layout: a ushort body length, a short message id, then the body, e.g. a
            // 10-byte body gives a 14-byte packet.
            NetworkWriter body = new NetworkWriter();
            message.Serialize(body);
            byte[] bytes = body.ToArray();
            NetworkWriter writer = new NetworkWriter();
            writer.Write((ushort)bytes.Length);
            writer.Write(msgType);
            writer.Write(bytes, bytes.Length);
            SendPacketFromOther(writer.ToArray(), MMNetworkManager.Reliable);
        }

        private void SendPacketFromOther(byte[] packet, int channel)
        {
            // Applied before sending; ReceivedAtOther applies TransformForReceive to what it
            // reads.
            TransportTransform.TransformForSend(packet, packet.Length);
            m_other.SendP2PPacket(Self, packet, EP2PSend.k_EP2PSendReliable, channel);
        }

        /// <summary>
        /// The messages this machine sent to the other on the reliable game channel, as id and body.
        /// </summary>
        private List<KeyValuePair<short, NetworkReader>> ReceivedAtOther()
        {
            List<KeyValuePair<short, NetworkReader>> messages = new List<KeyValuePair<short, NetworkReader>>();
            CSteamID sender;
            EP2PSend type;
            byte[] packet;
            // The loop ends only when no packet is left, so each call drains what has arrived and
            // a later call returns only newer messages.
            while ((packet = m_other.ReadP2PPacket(MMNetworkManager.Reliable, out sender, out type)) != null)
            {
                TransportTransform.TransformForReceive(packet, packet.Length);
                NetworkReader reader = new NetworkReader(packet);
                // One packet may carry several messages; each takes 4 header bytes plus its body,
                // e.g. bodies of 6 and 2 bytes fill a 16-byte packet.
                for (int at = 0; at < packet.Length; )
                {
                    ushort size = reader.ReadUInt16();
                    // The body is copied into a reader of its own, so messages can be read in any
                    // order later.
                    messages.Add(new KeyValuePair<short, NetworkReader>(reader.ReadInt16(), new NetworkReader(reader.ReadBytes(size))));
                    at += 4 + size;
                }
            }
            return messages;
        }

        private static T Read<T>(List<KeyValuePair<short, NetworkReader>> messages, short msgType, int index = 0) where T : MessageBase, new()
        {
            T message = new T();
            // Takes the index-th message of that id in arrival order; a missing one makes the list
            // indexer throw.
            message.Deserialize(messages.FindAll(m => m.Key == msgType)[index].Value);
            return message;
        }

        [Fact]
        public void AnEventMatchLoadsWithTheServersEventOnItsLoadingPage()
        {
            FromTitleSignedIn();
            // Up from Quick Play reaches the event tile.
            Press(KeyCode.Return, KeyCode.UpArrow, KeyCode.Return);
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            // The other group matchmakes for the same event so a game is made and this machine
            // enters it.
            Matchmaking.Matchmake(Account.SessionToken, "other", "2", "Event", GameRuleSet.Random, RankingType.NonRanked, 1, 0, false,
                HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => { });
            Pump(() => GameStateManager.Instance().InGame && m_server.Matchmaking.ActiveGames.Count == 1);
            RunFrames(2);

            Event current = ProgressionSystem.Instance().ConfigurationData.CurrentEvent.CurrentEvent;
            MP_Loading loading = (MP_Loading)Menus.GetPageById(MP_Loading.c_pageId);
            // The loading page's event texts come from the progression configuration's current
            // event.
            Assert.Equal(new[] { current.TitleLocString, current.DescriptionLocString }, new[] { loading.m_textEventTitle.text, loading.m_textEventDescription.text });
            Assert.StartsWith("lng_event", current.TitleLocString);
            Assert.Equal(ELobbyType.Event, LevelLoadingContext.Instance().LobbyType);
            Assert.Equal(ELevelFlowState.VehicleSelection, LevelFlow.Instance().CurrentState);
        }

        [Fact]
        public void AnAnswerWithAnErrorEndsMatchmakingAndTheGameLobby()
        {
            OnlineLead();
            // A short timeout makes matchmaking end with an error quickly; the finally block sets
            // it back for the other tests on the shared server.
            m_server.Matchmaking.Timeout = TimeSpan.FromSeconds(0.2);
            try
            {
                Menus.Forward(MP_Home.c_pageId);
                UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Race);
                Pump(() => !UiMatchmaking.Instance().IsBusy());
            }
            finally
            {
                m_server.Matchmaking.Timeout = TimeSpan.FromSeconds(50);
            }
            // The error also leaves the game lobby.
            Assert.Equal(0UL, Groups_Steam.Instance().GameGroup.LobbyID);
            Press(KeyCode.Escape);
            // Escape on Home then opens no popup, since there is nothing left to cancel.
            Assert.False(PopupSystem.Instance().IsPopupOpenOrQueued());
        }

        [Fact]
        public void TheHostAddsAndSpawnsTheOthersPlayerTakesItsDataSendsTheFlowAndTellsItWhenQuitting()
        {
            ulong gameLobby = HostWithOther();
            // The remote player is the second lobby member, bound to its own proxy and not local.
            Persona remote = Personas.GameLobby.GetMemberByArrayIndex(1);
            Assert.Equal(m_other.SteamID.ToString(), remote.PlatformID.Value);
            Assert.Same(remote, remote.NetworkProxy.BoundPersona);
            Assert.False(remote.IsLocal || remote.NetworkProxy.isLocalPlayer || UiMatchmaking.Instance().IsBusy());
            // The host sent the level name to the other in a level-loading update.
            Assert.Equal(LevelLoadingContext.Instance().LevelName, Read<DONetworked.NetworkDataMessage>(ReceivedAtOther(), (short)MessageType.HostLevelLoadingUpdated_NetShared).Values["LevelName"]);
            Dictionary<string, string> game = m_server.Matchmaking.ActiveGames[0];
            // The registered game lists this machine as host and its only player, with one player
            // per team.
            Assert.Equal(new[] { Matchmaking.LastReceivedRaceKey, "1001", gameLobby.ToString(), "Quick", "Random", "NonRanked", "1", "1", "1001" },
                new[] { game["RaceKey"], game["HostPlatformID"], game["GameLobbyId"], game["GameType"], game["RuleSet"], game["Ranking"], game["Team1Size"], game["Team2Size"], game["PlatformIDs"] });

            // A persona update from the other sets its team choice on the host.
            SendFromOther((short)MessageType.ClientPersonaUpdated_NetShared, new DONetworked.NetworkDataMessage { NetId = remote.NetworkInstanceId.Value, Values = { { "TeamChoice", "TeamB" } } });
            LevelFlowSystem flow = LevelFlowSystem.Instance();
            flow.SendLevelFlowStateChange(flow.StartLevelFlowStateChangeMessage(ELevelFlowState.Playing));
            RunFrames(1);
            Assert.Equal(TeamManager.TeamID.TeamB, remote.GetDAO<DAOLobby>().TeamChoice);
            // A flow change's data starts with the new state as a 32-bit int.
            Assert.Equal((int)ELevelFlowState.Playing, BitConverter.ToInt32(Read<LevelFlowMessage>(ReceivedAtOther(), LevelFlowSystem.c_stateChangeMessage).Data, 0));

            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Quit);
            CSteamID sender;
            EP2PSend type;
            // Quitting sends the other a quit signal on the group control channel that names the
            // game lobby.
            byte[] quit = m_other.ReadP2PPacket(SteamNetworkConnection.GroupControlChannel, out sender, out type);
            TransportTransform.TransformForReceive(quit, quit.Length);
            Assert.Equal(gameLobby, ((QuitGameSignal)BaseControlSignal.FromPacket(quit)).m_gameLobbyId);
            Assert.False(MMNetworkManager.IsHost || NetworkManager.singleton.isNetworkActive);
            Assert.Equal(0UL, Personas.GameLobby.LobbyID);
        }

        private static ELevelFlowState FlowState(List<KeyValuePair<short, NetworkReader>> messages, int index)
        {
            // The index-th flow change sent, decoded as its state.
            return (ELevelFlowState)BitConverter.ToInt32(Read<LevelFlowMessage>(messages, LevelFlowSystem.c_stateChangeMessage, index).Data, 0);
        }

        [Fact]
        public void AQuickMatchRunsFromPlayToTheLevelAndBackAsHostWithTheOthersPlayerJoiningLate()
        {
            ShortMatches();
            // The random playlist's draw falls on a race (an elimination only ends once players are wrecked).
            UnityEngine.Random.InitState(6);
            HostWithOther();
            Assert.Equal(EGameMode.Race, LevelLoadingContext.Instance().GameMode);
            Persona lead = Personas.LocalLeadPersona, remote = Personas.GameLobby.GetMemberByArrayIndex(1);
            List<KeyValuePair<short, NetworkReader>> received = ReceivedAtOther();
            uint leadNetId = lead.NetworkInstanceId.Value;
            Assert.Equal(leadNetId, Read<DONetworked.NetworkDataMessage>(received, (short)MessageType.ClientPersonaUpdated_NetShared).NetId);
            // The first things sent to the other include the lead's persona update and the
            // VehicleSelection flow change.
            Assert.Equal(ELevelFlowState.VehicleSelection, FlowState(received, 0));
            Assert.Equal(2, EntrantSystem.Instance().GetEntrantCount());

            // The other hovers and locks car 2, so all players are locked and the flow moves on.
            SendFromOther((short)MessageType.ClientPersonaUpdated_NetShared, new DONetworked.NetworkDataMessage { NetId = remote.NetworkInstanceId.Value, Values = { { "VehicleIndex", "2" }, { "VehicleLockedIndex", "2" } } });
            Until(() => LevelFlow.Instance().CurrentState == ELevelFlowState.Intro);
            RunFrames(1);
            GameDesign.GDEntrantObject other = EntrantSystem.Instance().GetEntrant(1);
            Assert.Same(remote, other.Persona);
            // Car index 2 is the vehicle named "Vehicle3", and the remote entrant and its vehicle
            // are not controlled here.
            Assert.Equal(new object[] { "Vehicle3", false, false }, new object[] { other.Vehicle.name, other.IsLocallyControlled, other.Vehicle.IsLocallyControlled });
            Assert.True(EntrantSystem.Instance().GetLeadEntrant().Vehicle.IsLocallyControlled);

            Until(() => !GameStateManager.Instance().InGame);
            RunFrames(1);
            Assert.IsType<MP_Play>(Menus.ActivePage);
            received = ReceivedAtOther();
            // The fifth flow change sent, index 4, is Outro.
            Assert.Equal(ELevelFlowState.Outro, FlowState(received, 4));
            DONetworked.NetworkDataMessage leadLocked = Read<DONetworked.NetworkDataMessage>(received, (short)MessageType.ClientPersonaUpdated_NetShared);
            // The lead never pressed a key, so the car it was hovering was locked for it and sent
            // to the other.
            Assert.Equal(new object[] { leadNetId, lead.GetDAO<DAOLobby>().VehicleIndex.ToString() }, new object[] { leadLocked.NetId, leadLocked.Values["VehicleLockedIndex"] });
            Assert.False(NetworkManager.singleton.isNetworkActive);
        }

        [Fact]
        public void AnotherHostsMatchIsJoinedUncancellablyThenPlayedUntilTheHostQuits()
        {
            Persona lead = FromTitleSignedIn();
            m_other = SteamHost.AddRemoteUser("Host");
            // The other hosts an invisible lobby for up to 6, approving only itself at first.
            CSteamID gameLobby = m_other.CreateLobby(Steamworks.ELobbyType.k_ELobbyTypeInvisible, 6);
            m_other.SetLobbyData(gameLobby, c_approved, m_other.SteamID + ":");
            QuickPlayAgainstOther(gameLobby.ToString(), true);
            Press(KeyCode.Escape);
            RunFrames(1);
            Press(KeyCode.Escape, KeyCode.Return);
            // Once matched to another host's game, cancelling fails with a popup, which Return
            // dismisses.
            Assert.Equal("lng_error_FailedToCancelMatchmaking", PopupBody());
            Press(KeyCode.Return);

            // Adding this machine to the approved list lets it join, after which it asks the host
            // to add the lead's player.
            m_other.SetLobbyData(gameLobby, c_approved, m_other.SteamID + ":" + Self + ":");
            RunFrames(3);
            MMNetworkProxy.CreationParams asked = new MMNetworkProxy.CreationParams();
            asked.Deserialize(new NetworkReader(Read<AddPlayerMessage>(ReceivedAtOther(), MsgType.AddPlayer).msgData));
            Assert.Equal(lead.PlatformID.Value, asked.m_newPlatformId);
            SendFromOther((short)MessageType.HostLevelLoadingUpdated_NetShared, new DONetworked.NetworkDataMessage { Values = { { "LevelName", "Arena2" }, { "GameMode", "KingOfTheHill" }, { "AllowedVehicles", "Vehicle3" } } });
            // Two proxies: net id 1 for the host's player, not owned here, and net id 2 for the
            // lead, owned here.
            SendFromOther(MsgType.ObjectSpawn, Spawn(1, false, AddPlayer(m_other.SteamID.ToString()).msgData));
            SendFromOther(MsgType.ObjectSpawn, Spawn(2, true, AddPlayer(lead.PlatformID.Value).msgData));
            // The host's player locks car 3 before selection begins.
            SendFromOther((short)MessageType.ClientPersonaUpdated_NetShared, new DONetworked.NetworkDataMessage { NetId = 1, Values = { { "VehicleIndex", "3" }, { "VehicleLockedIndex", "3" } } });
            SendFromOther(LevelFlowSystem.c_stateChangeMessage, new LevelFlowMessage(BitConverter.GetBytes((int)ELevelFlowState.VehicleSelection)));
            RunFrames(3);
            Assert.True(GameStateManager.Instance().InGame && lead.NetworkProxy.isLocalPlayer);
            Assert.Equal(new object[] { "Arena2", EGameMode.KingOfTheHill, 2, false }, new object[] { LevelLoadingContext.Instance().LevelName, LevelLoadingContext.Instance().GameMode, Personas.GameLobby.MemberCount, UiMatchmaking.Instance().IsBusy() });
            // From now on the lead's persona updates carry its proxy's net id, 2.
            Assert.Equal(2u, Read<DONetworked.NetworkDataMessage>(ReceivedAtOther(), (short)MessageType.ClientPersonaUpdated_NetShared).NetId);

            Assert.True(OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
            Press(KeyCode.Return);
            RunFrames(2);
            List<KeyValuePair<short, NetworkReader>> sent = ReceivedAtOther();
            // Only car 2 is allowed in this match, so the lead locks 2 and its last persona update
            // says so.
            Assert.Equal("2", Read<DONetworked.NetworkDataMessage>(sent, (short)MessageType.ClientPersonaUpdated_NetShared, sent.FindAll(m => m.Key == (short)MessageType.ClientPersonaUpdated_NetShared).Count - 1).Values["VehicleLockedIndex"]);
            SendFromOther(LevelFlowSystem.c_stateChangeMessage, new LevelFlowMessage(BitConverter.GetBytes((int)ELevelFlowState.Playing)));
            RunFrames(2);
            Assert.Equal(ELevelFlowState.Playing, LevelFlowSystem.Instance().LevelFlow.CurrentState);
            Assert.False(OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
            GameDesign.GDEntrantObject hostEntrant = EntrantSystem.Instance().GetEntrant(1);
            // Car 3 is "Vehicle4", the host's; the lead drives "Vehicle3", the only allowed car.
            Assert.Equal(new object[] { "Vehicle4", false, "Vehicle3" }, new object[] { hostEntrant.Vehicle.name, hostEntrant.IsLocallyControlled, EntrantSystem.Instance().GetLeadEntrant().Vehicle.name });
            // The host's quit signal ends the game and returns Home with the host-quit reason
            // pending.
            SendPacketFromOther(new QuitGameSignal(gameLobby.m_SteamID).ToPacket(), SteamNetworkConnection.GroupControlChannel);
            RunFrames(2);
            Assert.False(GameStateManager.Instance().InGame);
            Assert.Equal(UiServer.AutoQuitReason.eGameHostHasQuit, Server.PendingAutoQuitReason);
            Assert.IsType<MP_Home>(Menus.ActivePage);
        }

        [Fact]
        public void ALaterGroupOfAGamesTypeJoinsItWhileItHasRoomOnTheTeamWithFewerPlayers()
        {
            Persona lead = OnlineLead();
            m_other = SteamHost.AddRemoteUser("Host");
            CSteamID gameLobby = m_other.CreateLobby(Steamworks.ELobbyType.k_ELobbyTypeInvisible, 6);
            m_other.SetLobbyData(gameLobby, c_approved, m_other.SteamID + ":" + Self + ":");
            // A full game of the same type, three players a side, which the later group must pass
            // over.
            Matchmaking.RegisterActiveGameWithPlayers(Account.SessionToken, "full", "full", "1", "Quick", GameRuleSet.Random, RankingType.NonRanked, 3, 3, 5, new List<string> { "full" });
            Pump(() => m_server.Matchmaking.ActiveGames.Count == 1);
            // The other's game has two players on team 1 and one on team 2, so a newcomer goes to
            // team 2.
            Matchmaking.RegisterActiveGameWithPlayers(Account.SessionToken, "race", m_other.SteamID.ToString(), gameLobby.ToString(), "Quick", GameRuleSet.Random, RankingType.NonRanked, 2, 1, 5, new List<string> { "host" });
            Pump(() => m_server.Matchmaking.ActiveGames.Count == 2);
            Press(KeyCode.Return, KeyCode.Return);
            Pump(() => Groups_Steam.Instance().GameGroup.LobbyID == gameLobby.m_SteamID);
            // Team 2's size on the server becomes 2 and the race key is the joined game's.
            Assert.Equal(new[] { "2", "race" }, new[] { m_server.Matchmaking.ActiveGames[1]["Team2Size"], Matchmaking.LastReceivedRaceKey });

            RunFrames(3);
            SendFromOther((short)MessageType.HostLevelLoadingUpdated_NetShared, new DONetworked.NetworkDataMessage { Values = { { "LevelName", "Arena2" }, { "GameMode", "KingOfTheHill" }, { "AllowedVehicles", "Vehicle3" } } });
            // Only the lead's own proxy is spawned; its team choice is already TeamB.
            SendFromOther(MsgType.ObjectSpawn, Spawn(2, true, AddPlayer(lead.PlatformID.Value).msgData));
            RunFrames(3);
            Assert.True(GameStateManager.Instance().InGame && lead.NetworkProxy.isLocalPlayer);
            Assert.Equal(new object[] { "Arena2", TeamManager.TeamID.TeamB }, new object[] { LevelLoadingContext.Instance().LevelName, lead.GetDAO<DAOLobby>().TeamChoice });
        }

        /// <summary>
        /// Matchmaking on the LAN, whose discovery port is free, where the other machine advertises a game.
        /// </summary>
        private static NetworkDiscovery LanMatchmakingAndOther(string advertised)
        {
            BootConfig.Initialise();
            BootConfig.Instance.UseLANMatchmaking = true;
            NetworkDiscovery other = new GameObject("OtherMachine").AddComponent<NetworkDiscovery>();
            // Binding port 0 on loopback gets a free port from the system, which is released when
            // the client is disposed so discovery can take it.
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                other.broadcastPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            // The game listens on the same port as the peer broadcasts on.
            SetField(UiMatchmaking.Instance(), "m_lanDiscoveryPort", other.broadcastPort);
            other.broadcastData = advertised;
            Assert.True(other.Initialize() && other.StartAsServer());
            return other;
        }

        private static string Heard(NetworkDiscovery listener)
        {
            NetworkBroadcastResult result;
            // Broadcast data is read as UTF-16, and null means nothing has been heard from
            // loopback yet.
            return listener.broadcastsReceived.TryGetValue("127.0.0.1", out result) ? System.Text.Encoding.Unicode.GetString(result.broadcastData) : null;
        }

        [Fact]
        public void LanMatchmakingJoinsTheGameOfItsTypeThatItHears()
        {
            OnlineLead();
            m_other = SteamHost.AddRemoteUser("Host");
            CSteamID gameLobby = m_other.CreateLobby(Steamworks.ELobbyType.k_ELobbyTypeInvisible, 6);
            // The advertised text is type, game lobby id and players out of capacity.
            LanMatchmakingAndOther("Quick/Random " + gameLobby + " 1/6");
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return, KeyCode.Return);
            // Matchmaking joins the heard lobby but is still busy and not yet in a game.
            Pump(() => Groups_Steam.Instance().GameGroup.LobbyID == gameLobby.m_SteamID);
            Assert.True(UiMatchmaking.Instance().IsBusy() && !GameStateManager.Instance().InGame);
        }

        [Fact]
        public void WithNoLanGameOfItsTypeLanMatchmakingHostsAndAdvertisesItsPlayers()
        {
            OnlineLead();
            // The only game heard is of another type, so this machine hosts instead.
            NetworkDiscovery other = LanMatchmakingAndOther("Ranked/Race 5 1/6");
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return, KeyCode.Return);
            Pump(() => GameStateManager.Instance().InGame);
            // The peer stops broadcasting and listens, so it can hear this machine's advert.
            other.StopBroadcast();
            string advertised = "Quick/Random " + Groups_Steam.Instance().GameGroup.LobbyID;
            Assert.True(MMNetworkManager.IsHost);

            Assert.True(other.Initialize() && other.StartAsClient());
            Pump(() => Heard(other) == advertised + " 1/6");
            m_other = SteamHost.AddRemoteUser("Other");
            m_other.JoinLobby(new CSteamID(Groups_Steam.Instance().GameGroup.LobbyID));
            // After the other joins, the advertised count rises from 1/6 to 2/6.
            Pump(() => Heard(other) == advertised + " 2/6");
        }

        private static ObjectSpawnMessage Spawn(uint netId, bool isOwner, byte[] payload)
        {
            // Spawns a network proxy with the given net id; isOwner marks the proxy as owned by
            // this machine.
            return new ObjectSpawnMessage { netId = netId, assetId = typeof(MMNetworkProxy).FullName, isOwner = isOwner, payload = payload };
        }
    }
}
