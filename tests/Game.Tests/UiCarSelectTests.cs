/*
 * Runs the vehicle selection overlay through the level flow. The constructor swaps the vehicle
 * loader's list for three cars and sets up a keyboard lead with an entrant and vehicle. It also
 * sets a level name and a countdown audio parameter, and Dispose restores those shared assets.
 * Each test calls Play, which sizes the page timer, picks Battle and a lobby type, enters the game
 * and runs frames until the flow reaches VehicleSelection. Tests then press keys and wait with
 * Until, checking cameras, audio flows, timer text, lobby indices, pills and previews as the flow
 * moves to Intro or Playing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Engine;
using Engine.Audio;
using Engine.DataAccessSystem;
using Engine.UI;
using GameDesign;
using Gameplay;
using Player;
using UI;
using UnityEngine;
using Xunit;
using PlatformID = Player.PlatformID;
using S = Gameplay.ELevelFlowState;

namespace Game.Tests
{
    /// <summary>
    /// The vehicle selection overlay, opened by the level flow at match start, with three cars
    /// (the view is rebuilt with them) and the lead at the keyboard.
    /// </summary>
    public class UiCarSelectTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// The loader's own list, kept so that Dispose can hand it back, because the loader asset
        /// outlives this test.
        /// </summary>
        private readonly List<VehicleProperties> m_savedVehicles;
        private readonly Persona m_lead;
        private readonly GDEntrantObject m_entrant;
        /// <summary>
        /// These accessors fetch the singletons on every read, so they follow whatever instance is
        /// current; Scene is null once the overlay has closed, which the first test checks.
        /// </summary>
        private static LevelLoadingContext Match { get { return LevelLoadingContext.Instance(); } }
        private static LevelFlow Flow { get { return LevelFlow.Instance(); } }
        private static OP_CarSelect Page { get { return (OP_CarSelect)OverlaySystem.Instance().GetPageById(OP_CarSelect.c_pageId); } }
        private static UiFrontendWorldScene Scene { get { return FrontendWorldSceneSystem.Instance().GetCurrentScene(); } }
        private static GameModeProperties Mode { get { return GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(EGameMode.Battle); } }
        /// <summary>
        /// Read from the lead on every access, so assertions see the values written by the page.
        /// </summary>
        private DAOLobby Lobby { get { return m_lead.GetDAO<DAOLobby>(); } }

        public UiCarSelectTests()
        {
            VehicleLoaderProperties loader = GameAssetSystem.GetAsset<VehicleLoaderProperties>();
            m_savedVehicles = loader.Vehicles;
            // Swapped before NewRun and before the lead exists, so the run sees exactly Hammer,
            // Axe and Blade at indices 0, 1 and 2; every test relies on those indices.
            SetField(loader, "m_vehicles", new List<VehicleProperties> { Car("Hammer"), Car("Axe"), Car("Blade") });
            NewRun();
            MenuSystem.Instance().Forward(MP_Loading.c_pageId);
            m_lead = Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());
            Personas.GameLobby.OnNewLeadPersona(m_lead);
            // The hover starts on Hammer, so a lock with no navigation locks index 0.
            Lobby.VehicleIndex = 0;
            // The lead's entrant and vehicle at the origin; the mid-game test reads the vehicle
            // and recovery from this entrant.
            m_entrant = Spawn<GDEntrantObject>("Lead", 0, Vector3.zero);
            m_entrant.Persona = m_lead;
            GDVehicleTests.Vehicle("LeadCar", Vector3.zero, m_entrant);
            Match.LevelName = "Arena1";
            // The mode's timer parameter name and the audio cache's parameter list must both hold
            // "Countdown" for GetSoundParameter("Countdown") to resolve in the timer test.
            SetField(Mode, "m_timerUiAudioParameter", "Countdown");
            SetField(GameAssetSystem.GetAsset<UiAudioEventCache>(), "m_parameters", new[] { "Countdown" });
        }

        /// <summary>
        /// Undoes the constructor's asset changes before the base cleanup, so later tests see the
        /// assets as they were.
        /// </summary>
        public new void Dispose()
        {
            SetField(Mode, "m_timerUiAudioParameter", null);
            SetField(GameAssetSystem.GetAsset<UiAudioEventCache>(), "m_parameters", new string[0]);
            SetField(GameAssetSystem.GetAsset<VehicleLoaderProperties>(), "m_vehicles", m_savedVehicles);
            base.Dispose();
        }

        /// <summary>
        /// Builds a car asset whose name fields come from one word, e.g. "Hammer" gives vehicle
        /// name "Hammer" and tag "lng_hammer", the text the pills and previews show.
        /// </summary>
        private static VehicleProperties Car(string name)
        {
            VehicleProperties car = Asset<VehicleProperties>("m_vehicleName", name, "m_localisationTag", "lng_" + name.ToLower());
            car.name = name;
            return car;
        }

        /// <summary>
        /// Returns the time waited, which the tests bound with InRange; the null check lets the
        /// wait begin before a flow instance exists.
        /// </summary>
        private static float Until(S state)
        {
            return Until(() => Flow != null && Flow.CurrentState == state);
        }

        /// <summary>
        /// The key is held for exactly one frame and released without running another, so the next
        /// frame run sees it up.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.PressKey(key);
            RunFrames(1);
            Input.ReleaseKey(key);
        }

        /// <summary>
        /// The page timer is set before entering the game; the default of 10 s keeps it from
        /// running out while a test drives input.
        /// </summary>
        private static void Play(ELobbyType lobby, float selectionTime = 10f)
        {
            Page.m_selectionTimeLength = selectionTime;
            Page.m_minimumWaitAfterTimer = 0.2f;
            Match.GameMode = EGameMode.Battle;
            Match.LobbyType = lobby;
            GameStateManager.Instance().TriggerToGame();
            Until(S.VehicleSelection);
        }

        /// <summary>
        /// True when the camera registered under that id is enabled.
        /// </summary>
        private static bool Shown(CameraID id)
        {
            return ((GameCamera)CameraManager.Instance().GetCamera(id)).Camera.enabled;
        }

        [Fact]
        public void TheFlowOpensItAtMatchStartLocksTheHoveredCarWhenTimeIsUpAndClosesItForTheIntro()
        {
            // Blade is left out, so its button (index 2) must not be interactable.
            Match.AllowedVehicles = new List<string> { "Hammer", "Axe" };
            Play(ELobbyType.Quick, 0.5f);

            Assert.True(OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
            Assert.Equal("Arena1_Showroom", Scene.name);
            Assert.Same(Scene.GetSceneCamera(UiFrontendWorldScene.ECamera.SixCars).m_logic, CameraManager.Instance().GetCurrentCameraLogic(CameraID.UiCamera0));
            Assert.True(Shown(CameraID.UiCamera0) && !Shown(CameraID.GameCamera0));
            Assert.True(AudioSystem.Instance().m_flowManager.IsFlowActive(FlowType.FlowType_Race_Active));
            Assert.Same(Page.m_vehicleButtons[0], Page.CurrentSelectable);
            // Checks buttons 0 to 2 in order: Hammer and Axe allowed, Blade not.
            Assert.Equal(new[] { true, true, false }, Array.ConvertAll(new[] { 0, 1, 2 }, i => Page.m_vehicleButtons[i].interactable));

            // With a 0.5 s timer and a 0.2 s minimum wait, the step from VehicleSelection to Intro
            // is expected to take between 0.9 and 1.05 s.
            Assert.InRange(Until(S.Intro), 0.9f, 1.05f);
            // No key was pressed, so the car hovered when time ran out, Hammer, is locked.
            Assert.Equal(0, Lobby.VehicleLockedIndex);
            Assert.False(OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
            Assert.Null(Scene);
            Assert.True(Shown(CameraID.GameCamera0) && !Shown(CameraID.UiCamera0));
            Assert.False(AudioSystem.Instance().m_flowManager.IsFlowActive(FlowType.FlowType_Race_Active));
        }

        [Fact]
        public void HoveringAQuarterSecondChoosesTheCarAThenLocksItAndMarksTheLobbyForSyncAndBUnlocks()
        {
            Play(ELobbyType.Quick);
            // Moving the cursor to Axe does not change the choice at once.
            Press(KeyCode.DownArrow);
            Assert.Same(Page.m_vehicleButtons[1], Page.CurrentSelectable);
            Assert.Equal(0, Lobby.VehicleIndex);
            // The hovered car becomes the choice after about a quarter of a second, bounded here
            // as 0.23 to 0.28 s.
            Assert.InRange(Until(() => Lobby.VehicleIndex == 1), 0.23f, 0.28f);

            // The flag is set to true first, so a false status after the lock can only come from
            // the lock.
            m_lead.DataManager.Write(DataAccessPropertyFlags.NetworkShared, true);
            Press(KeyCode.Return);
            // After a lock there is no selectable and the action set switches to the selected one.
            Assert.Equal(new object[] { 1, null, "solo_battle_selected" }, new object[] { Lobby.VehicleLockedIndex, Page.CurrentSelectable, Page.CurrentActions.m_name });
            Assert.False(m_lead.DataManager.ComputeSyncStatus(DataAccessPropertyFlags.NetworkShared, false));

            Press(KeyCode.Escape);
            // Escape clears the lock to -1, puts the cursor back on the locked car's button and
            // restores the unselected action set.
            Assert.Equal(new object[] { -1, Page.m_vehicleButtons[1], "solo_battle_unselected" }, new object[] { Lobby.VehicleLockedIndex, Page.CurrentSelectable, Page.CurrentActions.m_name });
            // Unlocking keeps the flow in selection rather than leaving it.
            Assert.Equal(S.VehicleSelection, Flow.CurrentState);
        }

        [Fact]
        public void TheTimerCountsDownInWholeSecondsThenWaitsAndIsHiddenInLocalPlay()
        {
            Localisation.SetTranslation("lng_race_starts_in", "Race starts in");
            Play(ELobbyType.Quick, 3f);
            RunFrames(1);
            // With a 3 s timer the first frame shows "3s" under the localised title.
            Assert.Equal(new[] { "Race starts in", "3s" }, new[] { Page.m_textTimerTitle.text, Page.m_textTimer.text });
            // The text steps in whole seconds, so "2s" appears just under a second later.
            Assert.InRange(Until(() => Page.m_textTimer.text == "2s"), 0.97f, 1f);
            Assert.True(Page.m_timerObject.activeSelf);
            // The countdown audio parameter carries the same whole seconds as the text, here 2.
            Assert.Equal(2f, GameAssetSystem.GetAsset<UiAudioEventCache>().GetSoundParameter("Countdown").Value);
            // Two seconds after "2s" the timer has reached zero and the text switches to the
            // waiting key.
            Assert.InRange(Until(() => Page.m_textTimer.text == "lng_waiting_for_players"), 1.98f, 2.05f);

            // Leaves the game and runs frames so the next Play starts from outside it.
            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Finished);
            RunFrames(2);
            Play(ELobbyType.Local);
            RunFrames(1);
            // In a local lobby the timer object is hidden.
            Assert.False(Page.m_timerObject.activeSelf);
        }

        [Fact]
        public void PreviewsAndPillsFollowTheLeadAndATeammateAndTheFlowWaitsUntilAllAreLocked()
        {
            Match.TeamsEnabled = true;
            // A non-local teammate in lobby slot 1 who hovers Blade (index 2) but never locks
            // until later.
            Persona mate = new Persona(new PlatformID("2002"), false, -1);
            DAOLobby mateLobby = mate.GetDAO<DAOLobby>();
            mateLobby.LobbyIndex = 1;
            mateLobby.VehicleIndex = 2;
            Personas.GameLobby.AddLobbyMember(mate, true);
            Play(ELobbyType.Quick, 0.5f);
            RunFrames(1);

            Assert.Equal(new object[] { m_lead, mate, false }, new object[] { Page.m_playerPills[0].Persona, Page.m_playerPills[1].Persona, Page.m_playerPills[2].gameObject.activeSelf });
            // The lead's pill names Hammer, while the teammate's unlocked hover shows "???".
            Assert.Equal(new[] { "lng_hammer", "???" }, new[] { Page.m_playerPills[0].m_vehicleName.text, Page.m_playerPills[1].m_vehicleName.text });
            // The loading marker shows only for the member who has not locked.
            Assert.True(!Page.m_playerLoading[0].activeSelf && Page.m_playerLoading[1].activeSelf);
            Transform place = Scene.GetCarPosition(UiFrontendWorldScene.EPosition.SixCars, 0).transform;
            // The lead's preview is the first child of car position 0 and is named by the car's
            // localisation tag.
            GDAvatarVehicleObject hammer = place.GetChild(0).GetComponent<GDAvatarVehicleObject>();
            Assert.Equal(new object[] { "lng_hammer", "Hammer" }, new object[] { hammer.name, hammer.VehicleChoice.VehicleName });

            Press(KeyCode.Return);
            RunFrames(1);
            // Locking shows the ready marker and sets the preview's Idle animator bool.
            Assert.True(Page.m_playerReady[0].activeSelf && hammer.GetComponent<Animator>().GetBool(Animator.StringToHash("Idle")));
            // The emote event is private, so it is read through reflection; its name is the
            // vehicle name followed by "_comms_hello".
            SoundEvent emote = (SoundEvent)typeof(OP_CarSelect).GetField("m_emoteSoundEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Page);
            Assert.Equal("Hammer_comms_hello", emote.Description.EventName);

            // The 0.5 s timer has long run out, but the flow still waits because the teammate has
            // not locked.
            RunFrames(90);
            Assert.Equal(new object[] { S.VehicleSelection, false, true }, new object[] { Flow.CurrentState, Page.IsComplete(), Page.IsSelected() });
            mateLobby.VehicleLockedIndex = 2;
            Until(S.Intro);
            // Unity's null check, so this passes once the preview object has been destroyed on
            // leaving selection.
            Assert.False(hammer);
            Assert.False(Page.m_playerPills[0].gameObject.activeSelf);
        }

        [Fact]
        public void MidGameTheOverlayHoldsRecoveryShowsTheRespawnAndAChoiceBecomesTheNextCar()
        {
            // A 90 s limit, which the timer text shows as "1:29" once the match has run for a
            // moment.
            Match.TimeLimit = 90;
            Play(ELobbyType.Quick);
            Flow.RequestStateChange(S.Playing);
            Until(S.Playing);
            // The overlay closes when the flow reaches Playing, so it is reopened by hand.
            Assert.False(OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
            OverlaySystem.Instance().Open(OP_CarSelect.c_pageId);
            RunFrames(1);
            Assert.Equal(new[] { "solo_racing", "lng_pause_battle_ends", "1:29" }, new[] { Page.CurrentActions.m_name, Page.m_textTimerTitle.text, Page.m_textTimer.text });

            GDContext context = m_entrant.Vehicle.Context;
            // Taking the vehicle out starts the respawn countdown, which the overlay then shows in
            // place of the match time.
            m_entrant.Vehicle.SetStatus(GDObjectStatus.Inactive, ref context);
            RunFrames(60);
            Assert.Equal(new[] { "lng_respawn_in", "4s" }, new[] { Page.m_textTimerTitle.text, Page.m_textTimer.text });

            Press(KeyCode.DownArrow);
            Press(KeyCode.Return);
            // A choice made mid-game is not applied at once but stored as the pending change for
            // the next respawn.
            Assert.Equal("Axe", m_entrant.Recovery.PendingVehicleChange.VehicleName);
            Until(() => !OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
            Assert.True(Shown(CameraID.GameCamera0));
            RunFrames(30);
            // Half a second after the choice the countdown is between 2.4 and 2.6 s, so choosing
            // did not restart it.
            Assert.InRange(m_entrant.Recovery.RecoveryLogic.RespawnCountdownTimer, 2.4f, 2.6f);

            OverlaySystem.Instance().Open(OP_CarSelect.c_pageId);
            // Escape closes the reopened overlay without a choice.
            Press(KeyCode.Escape);
            Until(() => !OverlaySystem.Instance().IsPageOpen(OP_CarSelect.c_pageId));
        }

        [Fact]
        public void LocalPlayersEachLockTheirOwnCursorAndTheMatchGoesOnWhenAllHave()
        {
            // Free selection, so both local players choose from all cars.
            Match.CarSelection = ECarSelection.Free;
            JoypadWin pad = new JoypadWin(Input.ConnectJoystick("Pad"));
            // A second local player on the pad, in lobby slot 1, hovering Blade (index 2).
            Persona second = Personas.NewLocalPersona(new PlatformID("1002"), pad, -1);
            second.GetDAO<DAOLobby>().LobbyIndex = 1;
            second.GetDAO<DAOLobby>().VehicleIndex = 2;
            Personas.GameLobby.AddLobbyMember(second, false);
            m_lead.AddInputProvider(Keyboard(), GameInputModule.eInputType.Multiplayer);
            GameInputModule.Instance().SetInputType(GameInputModule.eInputType.Multiplayer);
            // The pad's buttons are worked out from its slot, e.g. slot 0 gives 350 for padA and
            // 351 for padB; padA locks the pad player's car and padB unlocks it.
            KeyCode padA = (KeyCode)(350 + pad.Slot * 20), padB = padA + 1;
            Play(ELobbyType.Local);
            RunFrames(1);
            // Each player has a cursor of their own on each button: the lead's (0) on Hammer and
            // the pad player's (1) on Blade.
            Assert.True(Page.m_vehicleButtons[0].m_playerCursors[0].activeSelf && Page.m_vehicleButtons[2].m_playerCursors[1].activeSelf);
            Press(KeyCode.DownArrow);
            RunFrames(1);
            // The keyboard moves only the lead's cursor.
            Assert.True(Page.m_vehicleButtons[1].m_playerCursors[0].activeSelf);
            Press(KeyCode.UpArrow);

            Press(KeyCode.Return);
            // Return locks only the lead's car; the pad player is still unlocked and the action
            // set is the local one.
            Assert.Equal(new object[] { 0, -1, "local" }, new object[] { Lobby.VehicleLockedIndex, second.GetDAO<DAOLobby>().VehicleLockedIndex, Page.CurrentActions.m_name });
            RunFrames(1);
            // A locked player's cursor is swapped for a lock marker on that button.
            Assert.True(Page.m_vehicleButtons[0].m_playerLocked[0].activeSelf && !Page.m_vehicleButtons[0].m_playerCursors[0].activeSelf);
            Press(padB);
            Press(KeyCode.Escape);
            // After padB and Escape no car is locked, and a minute of frames does not move the
            // flow on.
            Assert.Equal(new[] { -1, -1 }, new[] { Lobby.VehicleLockedIndex, second.GetDAO<DAOLobby>().VehicleLockedIndex });
            RunFrames(60);
            Assert.Equal(S.VehicleSelection, Flow.CurrentState);

            Press(KeyCode.Return);
            Press(padA);
            // With the keyboard's lock and padA's lock both in place, every local player has
            // locked, and the flow moves to Intro.
            Assert.Equal(2, second.GetDAO<DAOLobby>().VehicleLockedIndex);
            Until(S.Intro);
        }
    }
}
