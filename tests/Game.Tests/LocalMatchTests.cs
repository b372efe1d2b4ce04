/*
 * Local matches are driven the way a player would drive them, pressing keys and pad buttons frame
 * by frame from the title page through the play menu, sign-in, vehicle selection, the level flow
 * and back to the menus. The constructor points online services at a free port, shortens match
 * timings and connects one pad before a first frame runs. The helpers Press, ToPlay, ToSignIn and
 * Until chain the steps, so each test starts from the menu page it needs and waits on flow states
 * rather than counting frames. Assertions then read the menu system, lobby, entrants, match
 * context and level flow singletons after each step.
 */
using System.IO;
using System.Linq;
using Engine;
using Engine.UI;
using GameDesign;
using Gameplay;
using OnlineServices;
using Player;
using UI;
using UnityEngine;
using Xunit;
using S = Gameplay.ELevelFlowState;

namespace Game.Tests
{
    /// <summary>
    /// Local matches played from the title page by key presses, offline, with the shipped levels,
    /// vehicles and modes and short flow timings; a pad is plugged in beside the keyboard.
    /// </summary>
    public class LocalMatchTests : PlayerTest
    {
        private static MenuSystem Menus { get { return MenuSystem.Instance(); } }
        private static LevelLoadingContext Match { get { return LevelLoadingContext.Instance(); } }
        private static LevelFlow Flow { get { return LevelFlow.Instance(); } }
        private static GameLobbyGroup Lobby { get { return Personas.GameLobby; } }
        private static EntrantSystem Entrants { get { return EntrantSystem.Instance(); } }
        private static bool InGame { get { return GameStateManager.Instance().InGame; } }
        private static bool Selecting { get { return OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId); } }
        /// <summary>
        /// These two key codes are used as the pad's A and B buttons throughout the tests.
        /// </summary>
        private const KeyCode PadA = (KeyCode)350;
        private const KeyCode PadB = (KeyCode)351;

        /// <summary>
        /// The pad is connected, and one frame is run so it is registered before any test presses a
        /// key.
        /// </summary>
        public LocalMatchTests()
        {
            ServiceURLs.Port = FreePort();
            ShortMatches();
            Input.ConnectJoystick("Pad");
            RunFrames(1);
        }

        /// <summary>
        /// A key is held for one frame and released for one, so a menu sees a single press and no
        /// repeat.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.PressKey(key);
            RunFrames(1);
            Input.ReleaseKey(key);
            RunFrames(1);
        }

        /// <summary>
        /// Title, Return (the lead is made, offline), Home, Return: the play menu, on skirmish.
        /// </summary>
        private static MP_Play ToPlay(bool tutorialComplete)
        {
            // The Steam boot check has to pass before the title page reacts to Return.
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            Assert.True(Steam.SteamModule.BootCheck());
            Press(KeyCode.Return);
            Pump(() => Menus.ActivePage is MP_Home);
            // The tutorial flag is set on the home page, before the play menu opens, because it
            // decides what pressing Return on skirmish does next.
            Personas.LocalLeadPersona.GetDAO<DAOPlayerProgression>().TutorialComplete = tutorialComplete;
            Press(KeyCode.Return);
            MP_Play play = Assert.IsType<MP_Play>(Menus.ActivePage);
            Assert.Same(play.m_buttonSkirmish, play.CurrentSelectable);
            return play;
        }

        private static MP_Local_Play_Sign_In ToSignIn()
        {
            ToPlay(true);
            Press(KeyCode.Return);
            return Assert.IsType<MP_Local_Play_Sign_In>(Menus.ActivePage);
        }

        /// <summary>
        /// Runs until the flow is in the state, and one frame more (the entrants follow it).
        /// </summary>
        private static void Until(S state)
        {
            // Flow is null while no level is loaded, so the wait checks for it first.
            Until(() => Flow != null && Flow.CurrentState == state);
            RunFrames(1);
        }

        [Fact]
        public void TheTutorialPopupStartsTheRaceThenTheBattleAndTheFinishedBattleCompletesTheTutorial()
        {
            MP_Play play = ToPlay(false);
            // With the tutorial not complete, Return on skirmish queues the tutorial popup instead
            // of opening sign-in; a second Return accepts it and starts the race.
            Press(KeyCode.Return);
            Assert.True(PopupSystem.Instance().IsPopupOpenOrQueued(play.m_popupTriggerTutorial));
            Press(KeyCode.Return);

            Assert.True(InGame);
            // The tutorial race carries a time limit of 1 and three entrants: the lead in Vehicle1
            // and two AI.
            Assert.Equal(new object[] { ELobbyType.Tutorial, EGameMode.TutorialRace, "Track1", 1 }, new object[] { Match.LobbyType, Match.GameMode, Match.LevelName, Match.TimeLimit });
            Assert.Equal("Track1", LevelManager.Instance().GetCurrentLevel().name);
            Assert.Equal(3, Entrants.GetEntrantCount());
            Until(S.VehicleSelection);
            Until(S.Intro);
            Assert.Equal("Vehicle1", Entrants.GetLeadEntrant().Vehicle.name);
            Assert.Equal(2, Enumerable.Range(0, 3).Count(i => Entrants.GetEntrant(i).Vehicle.VehicleAI.IsAIControlled));

            // The battle is expected to follow the race without any key press, on Arena1, and the
            // tutorial is still not complete while it runs.
            Until(() => Match.GameMode == EGameMode.TutorialBattle && Flow != null);
            Assert.Equal("Arena1", LevelManager.Instance().GetCurrentLevel().name);
            Assert.False(Personas.LocalLeadPersona.GetDAO<DAOPlayerProgression>().TutorialComplete);
            Until(() => !InGame);
            Until(() => Menus.ActivePage == play);
            // Completion is set only once the battle has ended and the play page is back; it is
            // also written to the one file in the save folder, and the lobby is emptied.
            Assert.True(Personas.LocalLeadPersona.GetDAO<DAOPlayerProgression>().TutorialComplete);
            Assert.Contains("TutorialComplete", File.ReadAllText(Directory.GetFiles(SaveFolder, "*", SearchOption.AllDirectories).Single()));
            Assert.Equal(0, Lobby.MemberCount);

            // Now that the tutorial is complete, the same Return goes straight to sign-in.
            Press(KeyCode.Return);
            Assert.IsType<MP_Local_Play_Sign_In>(Menus.ActivePage);
        }

        [Fact]
        public void ASoloSkirmishWithAIRunsFromTheSignInPageThroughItsFlowWithTheLoadingPageAndBack()
        {
            MP_Local_Play_Sign_In signIn = ToSignIn();
            // Only the lead's row shows on the sign-in page.
            Assert.Equal(new[] { true, false, false, false }, signIn.m_players.m_rows.Select(row => row.gameObject.activeSelf));
            // Return is released without running a frame, so the loading page can be checked
            // before the next frame moves on to the game page.
            Input.PressKey(KeyCode.Return);
            RunFrames(1);
            Input.ReleaseKey(KeyCode.Return);

            Assert.IsType<MP_Loading>(Menus.ActivePage);
            Assert.True(((MP_Loading)Menus.ActivePage).m_loadToGame.activeSelf);
            // A solo local race fills with three AI, giving four lobby members and four entrants.
            Assert.Equal(new object[] { ELobbyType.Local, EGameMode.Race, "Track1", 4, 4 }, new object[] { Match.LobbyType, Match.GameMode, Match.LevelName, Lobby.MemberCount, Entrants.GetEntrantCount() });
            RunFrames(1);
            Assert.IsType<MP_Game>(Menus.ActivePage);
            Until(S.VehicleSelection);
            Assert.Null(Entrants.GetLeadEntrant().Vehicle);
            // The test waits 20 frames inside vehicle selection before the lead confirms with
            // Return.
            RunFrames(20);
            Press(KeyCode.Return);
            Until(S.Intro);
            GDEntrantObject lead = Entrants.GetLeadEntrant();
            Assert.Same(lead, Entrants.LocalLeadEntrant);
            Assert.False(lead.Vehicle.VehicleAI.IsAIControlled);
            Assert.True(Enumerable.Range(1, 3).All(i => Entrants.GetEntrant(i).Vehicle.VehicleAI.IsAIControlled));
            Until(S.Playing);
            Until(S.Outro);
            Until(() => !InGame);

            // After the match, the loading page shows its to-frontend panel for one frame before
            // sign-in returns with no entrants and only the lead in the lobby.
            Assert.IsType<MP_Loading>(Menus.ActivePage);
            Assert.True(((MP_Loading)Menus.ActivePage).m_loadToFrontend.activeSelf);
            RunFrames(1);
            Assert.Same(signIn, Menus.ActivePage);
            Assert.Equal(0, Entrants.GetEntrantCount());
            Assert.Equal(1, Lobby.MemberCount);
        }

        [Fact]
        public void APadJoinsAsAGuestOnceAndLeavesWithBAndTheLeadsBackClosesTheLobby()
        {
            MP_Local_Play_Sign_In signIn = ToSignIn();
            // The second PadA press adds no one, so the lobby holds two members with the guest at
            // index 1.
            Press(PadA);
            Press(PadA);
            Persona guest = Lobby.GetMemberByArrayIndex(1);
            Assert.Equal(new object[] { 2, true, false, 1, "Blaze" }, new object[] { Lobby.MemberCount, guest.IsGuest, guest.IsNPC, guest.LobbyIndex, guest.GetName() });
            RunFrames(1);
            Assert.Equal("Blaze", signIn.m_players.m_rows[1].text);

            // PadB removes the guest, leaving one member and one local persona, and sign-in stays
            // open.
            Press(PadB);
            Assert.Equal(new object[] { 1, 1, signIn }, new object[] { Lobby.MemberCount, Personas.LocalPersonaCount, Menus.ActivePage });
            // The guest joins again before the lead's Escape; leaving sign-in closes the lobby,
            // drops the guest and returns input to single player.
            Press(PadA);
            Press(KeyCode.Escape);
            Assert.IsType<MP_Play>(Menus.ActivePage);
            Assert.Equal(new object[] { false, 1, GameInputModule.eInputType.SinglePlayer }, new object[] { Lobby.IsActive, Personas.LocalPersonaCount, GameInputModule.Instance().InputType });
        }

        [Fact]
        public void APadGuestMovesItsCursorOnePerStickPushLocksThatCarAndDrivesWithTheStick()
        {
            ToSignIn();
            Press(PadA);
            Press(KeyCode.Return);
            Until(S.VehicleSelection);
            RunFrames(20);
            UiButtonVehicle[] tiles = OverlaySystem.Instance().GetPageById(OP_CarSelect.c_pageId).GetComponentsInChildren<UiButtonVehicle>();
            // The guest's cursor is the tile whose second player cursor is shown.
            System.Func<int> cursor = () => System.Array.FindIndex(tiles, tile => tile.m_playerCursors[1].activeSelf);
            int start = cursor();
            // Each stick push is held for 5 frames but moves the cursor one tile, so two pushes
            // move it by 2 and wrap with the modulo. For example, with 4 tiles and a start of 3,
            // chosen is (3 + 2) % 4 = 1.
            Input.SetAxis("Joy 1 X", 1f);
            RunFrames(5);
            Input.SetAxis("Joy 1 X", 0f);
            Input.SetAxis("Joy 1 Y", -0.8f);
            RunFrames(5);
            int chosen = (start + 2) % tiles.Length;
            Assert.Equal(chosen, cursor());

            Press(PadA);
            Press(KeyCode.Return);
            Until(S.Intro);
            Assert.Equal(tiles[chosen].m_vehicleProperties.VehicleName, Entrants.GetEntrant(1).Vehicle.name);
            Persona guest = Lobby.GetMemberByArrayIndex(1);
            // The stick's Y value of -0.8 is still held and reaches the guest's gameplay pad;
            // disconnecting the pad drops the reading to 0.
            Assert.Equal(-0.8f, guest.InputCollector.GameplayGamePad.GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y));
            Input.DisconnectJoystick(0);
            Assert.Equal(0f, guest.InputCollector.GameplayGamePad.GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y));
        }

        [Fact]
        public void WithTheSameCarForAllTheLeadsPickIsEveryonesAndATeamBattleSpawnsEachTeamInItsRow()
        {
            ToSignIn();
            Press(PadA);
            // From sign-in, these arrow presses move the setup to a team battle with the same car
            // for everyone, as the next assertion checks.
            Press(KeyCode.RightArrow);
            Press(KeyCode.RightArrow);
            Press(KeyCode.DownArrow);
            Press(KeyCode.RightArrow);
            Press(KeyCode.Return);
            Assert.Equal(new object[] { EGameMode.Battle, true, ECarSelection.Same }, new object[] { Match.GameMode, Match.TeamsEnabled, Match.CarSelection });
            Until(S.VehicleSelection);
            RunFrames(20);
            Press(KeyCode.Return);
            Until(S.Intro);

            GDVehicleObject leadCar = Entrants.GetEntrant(0).Vehicle, guestCar = Entrants.GetEntrant(1).Vehicle;
            Assert.Equal(leadCar.name, guestCar.name);
            // With teams on, the lead is on TeamA at the origin and the guest on TeamB, one team
            // row away along z.
            Assert.Equal(new[] { TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB }, new[] { leadCar.Team.ID, guestCar.Team.ID });
            AssertNear(Vector3.zero, leadCar.transform.position);
            AssertNear(new Vector3(0f, 0f, EntrantSystem.c_teamRowDistance), guestCar.transform.position);
            Assert.True(ScriptableObject.CreateInstance<GDObjectFilterVehicleByTeam>().TestObject(leadCar, null));
        }

        [Fact]
        public void LeavingDuringVehicleSelectionClosesTheOverlayAndTakesTheEntrantsAway()
        {
            ToSignIn();
            Press(KeyCode.Return);
            Until(S.VehicleSelection);
            Assert.True(Selecting);

            // Quitting during vehicle selection needs two frames to close the car-select overlay,
            // remove the entrants and return to sign-in, with no exception logged.
            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Quit);
            RunFrames(2);
            Assert.False(Selecting);
            Assert.Equal(0, Entrants.GetEntrantCount());
            Assert.IsType<MP_Local_Play_Sign_In>(Menus.ActivePage);
            Assert.DoesNotContain(Log, line => line.StartsWith("Exception"));
        }

        [Fact]
        public void EscapeInAMatchPausesIntoThatPlayersControlSettingsAndTheirBackPlaysOn()
        {
            ToSignIn();
            Press(KeyCode.Return);
            Until(S.VehicleSelection);
            RunFrames(20);
            Press(KeyCode.Return);
            Until(S.Playing);
            Assert.IsType<MP_Game>(Menus.ActivePage);
            System.Collections.Generic.List<bool> pauses = new System.Collections.Generic.List<bool>();
            // Every change of the pause state is recorded, so the list shows exactly one pause and
            // one resume.
            GameStateLevel.Instance().OnGamePauseStateChanged += pauses.Add;

            Press(KeyCode.Escape);
            MP_Settings_Controls settings = Assert.IsType<MP_Settings_Controls>(Menus.ActivePage);
            Assert.Same(Personas.LocalLeadPersona, EngineUiModule.Instance().CurrentPlayer);
            Assert.True(settings.m_panelGame.activeSelf);
            // Only the first player's control toggle is shown in the pause settings.
            Assert.Equal(new[] { true, false }, new[] { settings.m_uiToggleArray[0].gameObject.activeSelf, settings.m_uiToggleArray[1].gameObject.activeSelf });
            // The flow's state time must not move during 30 paused frames, then must run more than
            // 0.4 seconds over 30 frames once play resumes at a time scale of 1.
            double pausedAt = Flow.CurrentStateTime;
            RunFrames(30);
            Assert.Equal(pausedAt, Flow.CurrentStateTime);
            Press(KeyCode.Escape);
            Assert.IsType<MP_Game>(Menus.ActivePage);
            Assert.Null(EngineUiModule.Instance().CurrentPlayer);
            Assert.Equal(new[] { true, false }, pauses);
            Assert.Equal(1f, Time.timeScale);
            RunFrames(30);
            Assert.True(Flow.CurrentStateTime > pausedAt + 0.4);
        }

        [Fact]
        public void AQuitTutorialRaceNeitherGoesOnToTheBattleNorCompletesTheTutorial()
        {
            ToPlay(false);
            Press(KeyCode.Return);
            Press(KeyCode.Return);
            Until(S.VehicleSelection);
            // Quitting in the tutorial race returns to the play page without starting the battle
            // and leaves the tutorial not complete.
            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Quit);
            RunFrames(2);
            Assert.False(InGame);
            Assert.False(Personas.LocalLeadPersona.GetDAO<DAOPlayerProgression>().TutorialComplete);
            Assert.IsType<MP_Play>(Menus.ActivePage);
        }
    }
}
