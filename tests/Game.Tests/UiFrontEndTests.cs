using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Engine;
using Engine.Audio;
using Engine.UI;
using Gameplay;
using Gameplay.Progression;
using OnlineServer;
using OnlineServices;
using OnlineServices.Contracts;
using Player;
using UI;
using UnityEngine;
using Xunit;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    public class UiFrontEndTests : PlayerTest, IClassFixture<OnlineServerFixture>
    {
        private readonly WebServer m_server;

        public UiFrontEndTests(OnlineServerFixture fixture)
        {
            m_server = fixture.Server;
            ServiceURLs.Port = m_server.Port;
        }

        private static MenuSystem Menus { get { return MenuSystem.Instance(); } }
        private static UiServer Server { get { return UiServer.Instance(); } }

        private static void Press(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                Input.PressKey(key);
                Input.ReleaseKey(key);
                RunFrames(1);
            }
        }

        private static void LaunchThroughSteam()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            Assert.True(Steam.SteamModule.BootCheck());
        }

        private static Persona Lead()
        {
            return Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());
        }

        private static Persona OnlineLead()
        {
            Persona lead = Lead();
            LaunchThroughSteam();
            Server.TriggerStart(null, true);
            Pump(() => !Server.IsBusy());
            Assert.True(Server.IsOnline());
            return lead;
        }

        private static string PopupBody()
        {
            return PopupSystem.Instance().OpenPopup.Trigger.BodyKey;
        }

        [Fact]
        public void TheTitleResetsOnEnteringThenAStartPressMakesTheLeadAndGoesHomeOnceSignedIn()
        {
            Input.ConnectJoystick("Pad");
            RunFrames(1);
            InputProvider pad = GameInputModule.Instance().AllInputProviders[1];
            Lead();
            Menus.Forward(MP_Home.c_pageId);
            PopupSystem.Trigger(PopupSystem.Instance().QuitToDesktopTrigger);
            Server.TriggerStart(null, false);
            Menus.Back();

            MP_PressStart title = Assert.IsType<MP_PressStart>(Menus.ActivePage);
            Assert.Null(Personas.LocalLeadPersona);
            Assert.False(PopupSystem.Instance().IsPopupOpenOrQueued());
            Assert.True(Server.IsUninitailsed() && !Server.IsBusy());
            Assert.Equal(MusicType.Boot, AudioSystem.Instance().m_musicManager.CurrentMusic);
            Assert.True(AudioSystem.Instance().m_flowManager.IsFlowActive(FlowType.PressStartScreen));

            LaunchThroughSteam();
            Press(KeyCode.Return);
            Persona lead = Personas.LocalLeadPersona;
            Assert.Same(Keyboard(), lead.InputCollector.LastValidInput);
            Assert.True(lead.HasInputProvider(pad));
            Assert.True(title.m_objectPressStart.activeSelf);
            Assert.True(Server.IsBusy() && !Server.IsUninitailsed());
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
            Assert.True(home.m_lootBoxThreeDigits.activeSelf && !home.m_lootBoxTwoDigits.activeSelf);
            Assert.True(home.m_panelLarge.activeSelf && !home.m_panelSmall.activeSelf && home.m_buttonQuit.gameObject.activeSelf);
            Assert.False(home.m_buttonDebug.gameObject.activeSelf);

            lead.GetDAO<DAOPlayerUnlocks>().NewUnlocks[0] = "title";
            lead.GetDAO<DAOPlayerProgression>().Boxes = 0;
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
            GameProgression.AddPoints(new AddPointsParams() { SessionToken = Account.SessionToken, Points = 40 }, (success, error, result) => added = success);
            Pump(() => added);
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
            MP_Rankings_Your_Rank rankings = Assert.IsType<MP_Rankings_Your_Rank>(Menus.ActivePage);
            Pump(() => rankings.m_rank.text != "" && rankings.m_eliteRows[0].gameObject.activeSelf);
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
            Assert.Equal("offline", home.CurrentActions.m_name);

            LaunchThroughSteam();
            Press((KeyCode)353);
            Pump(() => Server.IsOnline());
            RunFrames(1);
            Assert.Equal(UiPage.c_defaultActions, home.CurrentActions.m_name);

            UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Race);
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            Press(KeyCode.Escape);
            Assert.Equal("lng_error_CancelMatchmakingToPressStart", PopupBody());
            Press(KeyCode.Return);
            Assert.IsType<MP_PressStart>(Menus.ActivePage);
            Assert.False(UiMatchmaking.Instance().IsBusy());
            Pump(() => m_server.Matchmaking.WaitingGroups == 0);
        }

        [Fact]
        public void TheKeyboardsYConnectsFromHomeAndTheSignInFetchesTheServerSettings()
        {
            ServerConfiguration.Initialise(new ServerValues() { Entries = new System.Collections.Generic.List<GameConfigEntry>() });
            Lead();
            Menus.Forward(MP_Home.c_pageId);
            LaunchThroughSteam();
            Press(KeyCode.Y);
            Pump(() => Server.IsOnline() && !Server.IsBusy());
            int value;
            Assert.True(ServerConfiguration.GetValue(ServerConfiguration.KnowValues.Config_DLCSkin1Available_Steam, out value));
        }

        [Fact]
        public void PlayStartsMatchmakingFromTheSelectedTileAndFallsBackToSkirmishWhenTheConnectionGoes()
        {
            OnlineLead();
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return);
            MP_Play play = Assert.IsType<MP_Play>(Menus.ActivePage);
            Assert.Same(play.m_buttonQuickPlay, play.CurrentSelectable);
            Assert.False(play.m_buttonRankedPlay.interactable || play.m_buttonRankedPlay.m_buttonRace.interactable || play.m_buttonSpecialEvent.interactable);

            Press(KeyCode.Return);
            Assert.True(UiMatchmaking.Instance().IsBusy());
            Assert.Equal(ELobbyType.Quick, LevelLoadingContext.Instance().LobbyType);
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            Assert.True(UiMatchmaking.Instance().TriggerMatchmakingCancel());

            Server.TriggerReset();
            Assert.Same(play.m_buttonSkirmish, play.CurrentSelectable);
            Assert.False(play.m_buttonQuickPlay.interactable);
            RunFrames(1);
            Assert.Equal("offline", play.CurrentActions.m_name);
            Menus.Back();
        }

        [Fact]
        public void SkirmishWaitsForTheTutorialThenClearsThePlaylistAndGoesToLocalSignIn()
        {
            Persona lead = Lead();
            Menus.Forward(MP_Home.c_pageId);
            Press(KeyCode.Return);
            MP_Play play = Assert.IsType<MP_Play>(Menus.ActivePage);
            Assert.Same(play.m_buttonSkirmish, play.CurrentSelectable);

            Press(KeyCode.Return);
            Assert.True(PopupSystem.Instance().IsPopupOpenOrQueued(play.m_popupTriggerTutorial));
            Press(KeyCode.Return);
            Assert.False(PopupSystem.Instance().IsPopupOpenOrQueued());

            lead.GetDAO<DAOPlayerProgression>().TutorialComplete = true;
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
            Assert.Equal(OnlineStatus.StatusType.Online, Server.ConnectionStatus.Status);
            Assert.Equal(OnlineStatus.StatusType.Offline, Server.SessionStatus.Status);

            LaunchThroughSteam();
            Server.TriggerCheck();
            Pump(() => !Server.IsBusy());
            Assert.True(Server.IsOnline());

            Server.TriggerReset();
            Server.TriggerStart(null, true);
            Server.TriggerReset();
            Thread.Sleep(300);
            RunFrames(3);
            Assert.True(Server.IsUninitailsed() && !Server.IsBusy() && !Server.IsOnline());

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServiceURLs.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server.TriggerStart(null, true);
            Pump(() => !Server.IsBusy());
            Assert.Equal(OnlineStatus.StatusType.Offline, Server.ConnectionStatus.Status);

            Assert.False(Server.IsEventActive() || Server.IsSeasonActive());
            LevelLoadingContext.Instance().Playlists = new GetPlaylistsResult();
            LevelLoadingContext.Instance().Playlists.Playlists.Add(new Playlist() { Type = "event" });
            Assert.True(Server.IsEventActive());
            Assert.False(Server.IsSeasonActive());
            Assert.Equal(DateTime.MinValue, Server.GetActiveSeasonEnd());
        }

        [Fact]
        public void AFoundMatchCannotBeCancelledFromHomeUnlessForced()
        {
            string platformId = OnlineLead().PlatformID.Value;
            Menus.Forward(MP_Home.c_pageId);
            UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Race);
            Matchmaking.Matchmake(Account.SessionToken, "other", "2", "Quick", GameRuleSet.Race, RankingType.NonRanked, 1, 0, false,
                HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => { });
            Pump(() => UiMatchmaking.Instance().Result != null);
            Assert.Contains(UiMatchmaking.Instance().Result.Groups, g => g.GroupLobbyId == platformId);

            Press(KeyCode.Escape, KeyCode.Return);
            Assert.Equal("lng_error_FailedToCancelMatchmaking", PopupBody());
            Assert.IsType<MP_Home>(Menus.ActivePage);
            Assert.True(UiMatchmaking.Instance().TriggerMatchmakingCancel(null, true));
            Assert.False(UiMatchmaking.Instance().IsBusy());
        }
    }
}
