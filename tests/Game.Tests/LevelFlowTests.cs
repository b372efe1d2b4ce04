/*
 * Plays whole matches on the frame loop with the lead persona on the keyboard. The constructor
 * shortens the countdown, intro, finishing and outro timings so a match takes a few seconds. Racer
 * spawns an entrant with a car, and Play sets the mode and lobby and enters the game. Until waits
 * on the frame loop and returns the seconds it waited, which the tests compare with the configured
 * durations. The tests cover state and camera order, state-change requests on host and client,
 * elimination rounds and overtime, highlight and elimination cameras, inactivity warnings,
 * per-slot actions, custom events and the objective base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using Engine.UI;
using GameDesign;
using Gameplay;
using Player;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using S = Gameplay.ELevelFlowState;

namespace Game.Tests
{
    /// <summary>
    /// Matches played on the frame loop, with short timings and the lead at the keyboard.
    /// </summary>
    public class LevelFlowTests : PlayerTest
    {
        private readonly Persona m_lead;
        private const CameraID Game0 = CameraID.GameCamera0;
        /// <summary>
        /// These singletons are looked up on every use, and Flow can be null before the level
        /// starts, which is why Until checks it first.
        /// </summary>
        private static LevelLoadingContext Match { get { return LevelLoadingContext.Instance(); } }
        private static LevelFlow Flow { get { return LevelFlow.Instance(); } }
        private static CameraManager Cameras { get { return CameraManager.Instance(); } }
        /// <summary>
        /// The transform of game camera 0's Unity camera, the position the camera assertions
        /// measure.
        /// </summary>
        private static Transform Camera0 { get { return ((GameCamera)Cameras.GetCamera(0)).Camera.transform; } }
        /// <summary>
        /// The camera logic currently driving game camera 0.
        /// </summary>
        private static CameraLogic Shown { get { return Cameras.GetCurrentCameraLogic(Game0); } }
        private static PopupSystem Popups { get { return PopupSystem.Instance(); } }

        public LevelFlowTests()
        {
            LevelFlowProperties timing = GameAssetSystem.GetAsset<LevelFlowProperties>();
            // Countdown 0.5 s, finishing and outro 0.2 s each.
            Set(timing, "m_countdownDuration", 0.5f, "m_finishingDuration", 0.2f, "m_outroDuration", 0.2f);
            SetField(timing.IntroSequence, "m_duration", 0.5f);
            // The intro hands over to the game camera 0.25 s in.
            Set(timing.IntroSequence.IntroCameraTimes, "m_gameCameraTime", 0.25f, "m_transitionDuration", 0.1f);
            // Its platform id is the same one the network proxy is created with later.
            m_lead = Personas.NewLeadPersona(new Player.PlatformID("1001"), Keyboard());
        }

        private static GDEntrantObject Racer(string name, float x, Persona persona = null)
        {
            // The entrant and its car share the same x, so racers placed 10 apart have cars 10
            // apart.
            GDEntrantObject entrant = Spawn<GDEntrantObject>(name, 0, new Vector3(x, 0, 0));
            entrant.Persona = persona;
            GDVehicleTests.Vehicle(name + "Car", new Vector3(x, 0, 0), entrant, persona == null);
            return entrant;
        }

        private static void Wreck(GDEntrantObject entrant)
        {
            GDContext context = entrant.Vehicle.Context;
            // Marking the car inactive counts as a wreck: in elimination it ends the round in the
            // other racer's favour.
            entrant.Vehicle.SetStatus(GDObjectStatus.Inactive, ref context);
        }

        private static float Until(S state)
        {
            return Until(() => Flow != null && Flow.CurrentState == state);
        }

        private static void Play(EGameMode mode, ELobbyType lobby = ELobbyType.Local)
        {
            Match.GameMode = mode;
            Match.LobbyType = lobby;
            // Mode and lobby must be set on the loading context before TriggerToGame.
            GameStateManager.Instance().TriggerToGame();
        }

        [Fact]
        public void ATeamMatchWithoutAScoreRunsItsStatesAndCamerasToItsTimeLimitWithoutOvertime()
        {
            // Gives the level a scene camera with an empty post-process list. The intro check
            // below expects game camera 0 to use the lead's own post-process logic instead.
            SetField(new GameObject("Art_Game_Camera").AddComponent<SceneCamera>(), "m_postProcessLogic", new PostProcessLogic(new Engine.Graphics.PostProcessSetting[0]));
            Match.TeamsEnabled = true;
            // Playing lasts 1 s here, as the Finishing timing below confirms.
            Match.TimeLimit = 1;
            CountingAction overtime = Counter();
            // Overtime is configured with a counting action, but the match is still asserted to
            // end without entering overtime.
            Set(GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(EGameMode.TeamDeathmatch), "m_overtimeDuration", 0.5f, "m_overtimeTriggeredActions", Actions(overtime));
            GDEntrantObject lead = Racer("Lead", 0, m_lead);
            List<GDEvent> finished = new List<GDEvent>();
            GDEventSystem.Instance().AddListener(EventId.ESourceTrigger.LevelFlow_EntrantFinished, finished.Add);
            Play(EGameMode.TeamDeathmatch);

            Until(S.Intro);
            Assert.IsType<CameraLogicOrbitalIntro>(Shown);
            Assert.Same(lead.PlayerFlow.PlayerPostProcessLogic, Cameras.GetPostProcessLogic(Game0));
            Assert.Equal(EStartSequenceLights.Hidden, Flow.GetCountdownState());
            // The orbital intro hands over to the lead's camera at the 0.25 s game camera time.
            Assert.InRange(Until(() => Shown == lead.PlayerFlow.PlayerCameraLogic), 0.23f, 0.27f);
            Until(S.Starting);
            // The countdown shows its first light on entering Starting.
            Assert.Equal(EStartSequenceLights.One, Flow.GetCountdownState());
            Until(S.Playing);
            Assert.InRange(Until(S.Finishing), 0.98f, 1.02f);
            Assert.False(Flow.OvertimeActive || overtime.Count > 0);
            RunFrames(1);
            // The entrant-finished event for the lead arrives one frame after Finishing begins.
            Assert.Same(lead, finished[0].Entrant);
            // After the outro the game state leaves the in-game state.
            Until(() => !GameStateManager.Instance().GetCurrentGameState().InGame());
        }

        [Fact]
        public void ChangesQueueOnePerFrameAndTheHostsReachItsClients()
        {
            Racer("Lead", 0, m_lead);
            Play(EGameMode.Battle);
            RunFrames(1);
            // Two requests in one frame; changes are applied one per frame.
            Flow.RequestStateChange(S.Playing);
            Flow.RequestStateChange(S.Outro);
            RunFrames(7);
            Flow.RequestFinish();
            RunFrames(1);
            // 0.117 s is the 7 frames spent in Playing at 60 frames a second.
            Assert.Equal(new object[] { S.Finishing, 0.117 }, new object[] { Flow.CurrentState, Math.Round(Flow.GetStateTime(S.Playing), 3) });
            Flow.Restart();
            Flow.RequestFinish();
            // Restart returns to Init, clears the pending request and the state times. A finish
            // requested straight afterwards is not kept.
            Assert.Equal(new object[] { S.Init, S.Invalid, 0.0 }, new object[] { Flow.CurrentState, Flow.RequestedState, Flow.GetStateTime(S.Playing) });

            NetworkManager.singleton.isNetworkActive = NetworkServer.active = true;
            NetworkConnection toClient = new NetworkConnection(), clientEnd = new NetworkConnection(), fromHost = new NetworkConnection(), hostEnd = new NetworkConnection();
            // Two linked pairs: the host's path to the client ends at clientEnd, and the client's
            // path from the host starts at hostEnd.
            NetworkConnection.Link(toClient, clientEnd);
            NetworkConnection.Link(fromHost, hostEnd);
            Multiplayer.MMNetworkProxy proxy = new GameObject("Proxy").AddComponent<Multiplayer.MMNetworkProxy>();
            // Uses the lead's platform id and an npc index of -1.
            Set(proxy.PersonaCreationParams, "m_newPlatformId", "1001", "m_npcDescriptionIndex", -1);
            proxy.connectionToClient = toClient;
            proxy.connectionToServer = fromHost;
            m_lead.BindToNetworkProxy(proxy);
            Personas.GameLobby.OnNewLeadPersona(m_lead);
            List<byte[]> sent = new List<byte[]>();
            // Keeps the payload of every state-change message that reaches the client end.
            clientEnd.RegisterHandler(LevelFlowSystem.c_stateChangeMessage, message => sent.Add(message.ReadMessage<LevelFlowMessage>().Data));
            NetworkUtils.Writer data = Flow.StartStateChangeData();
            data.Write(7);
            Flow.RequestStateChange(S.Finishing, data);
            NetworkUtils.Reader received = new NetworkUtils.Reader(sent[0]);
            // As host, the request is sent at once: the state as an int, then the caller's extra
            // data.
            Assert.Equal(new[] { (int)S.Finishing, 7 }, new[] { received.ReadInt32(), received.ReadInt32() });
            NetworkServer.active = false;
            RunFrames(1);
            Flow.RequestStateChange(S.Outro);
            // Once the server is no longer active, a local request is dropped and nothing is left
            // pending.
            Assert.Equal(S.Invalid, Flow.RequestedState);
            hostEnd.Send(LevelFlowSystem.c_stateChangeMessage, new LevelFlowMessage(BitConverter.GetBytes((int)S.Playing)));
            hostEnd.Send(LevelFlowSystem.c_overtimeActivateMessage, new LevelFlowMessage());
            // A client applies the host's messages as they arrive: the state from its 4-byte int,
            // and overtime from the overtime message.
            Assert.True(Flow.CurrentState == S.Playing && Flow.OvertimeActive);
        }

        /// <summary>
        /// Boots with the inactivity check that the boot settings' file turns on.
        /// </summary>
        private static void EnablePlayerInactivity()
        {
            string bootFile = Path.Combine(GameAssetFile.Folder, "Boot.json");
            // Written into the asset folder for BootConfig.Initialise to read.
            File.WriteAllText(bootFile, "{ \"m_enablePlayerInactivity\": true }");
            try
            {
                BootConfig.Initialise();
            }
            finally
            {
                // Deleted in finally, so the file does not remain even if Initialise throws.
                File.Delete(bootFile);
            }
        }

        [Fact]
        public void EliminationPlaysRoundsIntoOvertimeWithAZoomingCameraAndWarnsAfterTwoIdleRounds()
        {
            EnablePlayerInactivity();
            GameModeEliminationProperties mode = (GameModeEliminationProperties)GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(EGameMode.Elimination);
            CountingAction zoom = Counter(), zoomStopped = Counter();
            // With two players a round win is worth 2 points, and 10 points are needed. Rounds
            // restart after 0.2 s, and the time limit is 1 s.
            Set(mode, "m_twoPlayerPointsIncrements", new[] { 0, 2 }, "m_targetPointsPerEntrantCount", new List<int> { 0, 10 }, "m_roundRestartDuration", 0.2f, "m_timeLimit", 1);
            Set(mode.EventActions, "m_cameraZoomTriggered", Actions(zoom), "m_cameraZoomStopped", Actions(zoomStopped), "m_zoomUiAudioParameter", "Zoom");
            // The zoom starts 0.2 s into a round and lasts 0.4 s.
            Set(mode.CameraZoomProperties, "m_startDelay", 0.2f, "m_duration", 0.4f);
            // Called again after the fields are set.
            mode.OnEnable();
            GDEntrantObject lead = Racer("Lead", 0, m_lead), rival = Racer("Rival", 10);
            Play(EGameMode.Elimination, ELobbyType.Quick);
            LevelFlowElimination flow = (LevelFlowElimination)Flow;

            Until(S.Playing);
            CameraLogicEliminationPlaying camera = Assert.IsType<CameraLogicEliminationPlaying>(Shown);
            RunFrames(23);
            // 23 frames is about 0.383 s, still round 1, and the zoom has been triggered once.
            Assert.Equal(new object[] { 1, 1 }, new object[] { flow.CurrentRoundNumber, zoom.Count });
            // (0.383 - 0.2) / 0.4 is about 0.46 of the way through the zoom.
            Assert.InRange(camera.CameraZoomTween, 0.45f, 0.55f);
            Wreck(rival);
            Until(S.Starting);
            // The lead has 2 points and the rival 0, with the rival ranked 1. The rival's car is
            // not left destroyed for the new round.
            Assert.Equal(new object[] { 2, 2, 0, 1, false }, new object[] { flow.CurrentRoundNumber, flow.GetEntrantPoints(lead), flow.GetEntrantPoints(rival), flow.GetLocalEntrantRank(rival), rival.Vehicle.IsDestroyed });
            // The rival's car is moved back onto the lead's car's position.
            AssertNear(lead.Vehicle.transform.position, rival.Vehicle.transform.position);
            RunFrames(1);
            // Two rounds without a key press raise the inactivity warning.
            Assert.True(Popups.IsPopupOpenOrQueued(Popups.InactivityWarningTrigger));
            Input.PressKey(KeyCode.Space);
            // The next round starts within the 0.2 s restart time.
            Assert.InRange(Until(S.Playing), 0.16f, 0.2f);
            Assert.Equal(1, zoomStopped.Count);
            Until(() => flow.OvertimeActive);
            // Overtime starts when the playing time added up over the rounds reaches the 1 s
            // limit.
            Assert.InRange(((LevelFlowStateEliminationPlaying)flow.GetState(S.Playing)).CumulativeStateTime + flow.CurrentStateTime, 0.99, 1.02);
            Wreck(rival);
            Until(S.Finishing);
            // Another win in overtime takes the lead to 4 and finishes the match.
            Assert.Equal(4, flow.GetEntrantPoints(lead));
        }

        [Fact]
        public void AnEliminationRoundWithoutATimeLimitNeverGoesIntoOvertime()
        {
            // A time limit of 0 leaves the round without one.
            SetField(GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(EGameMode.Elimination), "m_timeLimit", 0);
            Racer("Lead", 0, m_lead);
            Racer("Rival", 10);
            Play(EGameMode.Elimination);
            Until(S.Playing);
            // 120 frames is 2 s, twice the limit used elsewhere.
            RunFrames(120);
            Assert.False(Flow.OvertimeActive);
        }

        [Fact]
        public void HighlightsTakeTheLeadsCameraAndTheExtrapolatingOneCoastsToAStop()
        {
            GDEntrantObject lead = Racer("Lead", 0, m_lead);
            GDVehicleObject car = lead.Vehicle;
            // The lead's camera is shown on game camera 0, which the highlight camera takes over.
            Cameras.SetCameraLogic(Game0, lead.PlayerFlow.PlayerCameraLogic, null, 0);
            for (int i = 0; i < 60; i++)
            {
                // 0.2 units a frame is 12 units a second at 60 frames a second.
                car.transform.position += new Vector3(0, 0, 0.2f);
                RunFrames(1);
            }
            GDContext context = car.Context;
            context.CurrentObject = car;
            Asset<GDActionStartExtrapolationHighlightCamera>("m_dampening", 2f).Execute(ref context);
            CameraLogic coasting = Cameras.GetHighlightCameraLogic(Game0);
            Vector3 velocity = coasting.GetVelocity(), position = coasting.Data.Transform.Position;
            // The highlight camera starts with the car's speed of about 12.
            Assert.InRange(velocity.z, 11.5f, 12.01f);
            RunFrames(30);
            for (int i = 0; i < 30; i++)
            {
                // Dampening 2 removes 2/60 of the speed each frame before the position moves by a
                // frame's worth. This reproduces the 30 frames the camera coasted.
                velocity *= 1f - 2f / 60f;
                position += velocity / 60f;
            }
            AssertNear(position, Camera0.position);
            Asset<GDActionStopHighlightCamera>("m_transitionDuration", 0f).Execute(ref context);
            // Stopping with no transition removes the highlight camera at once.
            Assert.Null(Cameras.GetHighlightCameraLogic(Game0));
        }

        [Fact]
        public void TheEliminationCameraPullsBackByTheSpreadMethodAndHearsBetweenCarsAndCamera()
        {
            Racer("Lead", -5, m_lead);
            Racer("Rival", 5);
            EliminationPlayingCameraProperties properties = GameAssetSystem.GetAsset<CameraProperties>().EliminationPlaying;
            // Spread is measured between 0 and 20, so the 10 units between the two cars sits
            // midway.
            Set(properties, "m_minSpreadthreshold", 0f, "m_maxSpreadthreshold", 20f);
            Cameras.SetCameraLogic(Game0, Cameras.CreateCameraLogic<CameraLogicEliminationPlaying>(), null, 0);
            List<double> distances = new List<double>();
            for (int method = 0; method < 3; method++)
            {
                // Steps through the three methods by index, allowing 600 frames (10 s) after each
                // for the camera to settle.
                SetField(properties, "m_activeSpreadMeasurementMethod", (EliminationPlayingCameraProperties.SpreadMeasurementMethod)method);
                RunFrames(600);
                distances.Add(Math.Round(Camera0.position.magnitude, 1));
            }
            // 30 times 1..2: variance 25 of 20²; distance 5 to the centre of 20; 10 apart.
            Assert.Equal(new[] { 30.3, 34.7, 45.0 }, distances);
            // The listener sits halfway between the camera and the origin, midway between the
            // cars.
            AssertNear(Camera0.position * 0.5f, ((GameCamera)Cameras.GetCamera(0)).Listener.transform.position);
            // A car that comes in later is framed too: 20 apart, around (5, 0, 0).
            Racer("Late", 15);
            // The last method set is still active when the third car joins.
            RunFrames(600);
            Assert.Equal(60.2, Math.Round(Camera0.position.magnitude, 1));
        }

        [Fact]
        public void AnIdlePlayerInAQuickMatchIsWarnedWithACountdownThenRemoved()
        {
            // Warning after 0.5 s idle, kick after 2 s.
            Set(GameAssetSystem.GetAsset<GameplaySettingsProperties>(), "m_inactivityWarningTime", 0.5f, "m_inactivityKickTime", 2f);
            EnablePlayerInactivity();
            // [0] in the warning body is filled with the countdown number.
            Localisation.SetTranslation("lng_popup_inactivity_warning_body", "Out in [0] s");
            Racer("Lead", 0, m_lead);
            Play(EGameMode.Battle, ELobbyType.Quick);
            Until(S.Playing);
            Assert.InRange(Until(() => Popups.IsPopupOpenOrQueued(Popups.InactivityWarningTrigger)), 0.49f, 0.54f);
            Assert.Equal("Out in 1 s", Popups.Body.text);
            Input.PressKey(KeyCode.Space);
            RunFrames(1);
            // A key press closes the warning.
            Assert.False(Popups.IsPopupOpenOrQueued(Popups.InactivityWarningTrigger));
            // The match still ends about 2 s after the press, and the kicked popup is queued.
            Assert.InRange(Until(() => !GameStateManager.Instance().GetCurrentGameState().InGame()), 1.97f, 2.02f);
            Assert.True(Popups.IsPopupOpenOrQueued(Popups.InactivityKickedTrigger));
        }
    
        [Fact]
        public void LocalDeathmatchGivesEachLocalPlayerTheActionsOfItsSlot()
        {
            GameModeLocalDeathmatchProperties properties = new GameModeLocalDeathmatchProperties();
            GameModeLocalDeathmatchProperties.PlayerSpecificActions table = new GameModeLocalDeathmatchProperties.PlayerSpecificActions();
            GameModeLocalDeathmatchProperties.PerPlayerActions third = new GameModeLocalDeathmatchProperties.PerPlayerActions();
            table[2] = third;
            SetField(properties, "m_playerSpecificActions", table);
            // The table holds 4 slots whether or not they are filled.
            Assert.Equal(4, table.Count);
            Assert.Same(third, properties.GetPlayerActions(2));
            // An unfilled slot gives null.
            Assert.Null(properties.GetPlayerActions(0));
        }
    
        private class EventRecordingState : LevelFlowState
        {
            public GDObject Target;
            public GDActionCustomEvent.ECustomEvent Received;

            public EventRecordingState(LevelFlow flow) : base(flow)
            {
            }

            /// <summary>
            /// Keeps only the latest event type and the context's target when it arrived.
            /// </summary>
            public override void OnCustomEventTriggered(GDActionCustomEvent.ECustomEvent type, ref GDContext context)
            {
                Received = type;
                Target = context.CurrentTarget;
            }
        }

        [Fact]
        public void ACustomEventReachesTheStateTheLevelIsIn()
        {
            GDEntrantObject lead = Racer("Lead", 0, m_lead);
            Play(EGameMode.Elimination);
            Until(() => Flow != null && Flow.CurrentState != S.Init);
            // The state the level is in is swapped for one that records what reaches it.
            System.Reflection.FieldInfo entriesField = typeof(LevelFlow).GetField("m_stateEntries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Array entries = (Array)entriesField.GetValue(Flow);
            // The entries array is indexed by the state's int value.
            object entry = entries.GetValue((int)Flow.CurrentState);
            EventRecordingState recorder = new EventRecordingState(Flow);
            entry.GetType().GetField("State").SetValue(entry, recorder);
            // GetValue hands back a boxed copy if the entry is a value type, so it is written back
            // for the swap to last.
            entries.SetValue(entry, (int)Flow.CurrentState);

            GDContext context = lead.Context;
            context.CurrentTarget = lead.Vehicle;
            // The event's affected object is the context's current target, the lead's car.
            Asset<GDActionCustomEvent>("m_eventType", GDActionCustomEvent.ECustomEvent.PickUpPowerup, "m_affectedObject", GDObjectSelectorAny.CurrentTarget).Execute(ref context);

            Assert.Equal(GDActionCustomEvent.ECustomEvent.PickUpPowerup, recorder.Received);
            // The recording state sees the car as the context's target.
            Assert.Same(lead.Vehicle, recorder.Target);
        }

        [Fact]
        public void TheObjectiveBaseGlowsWhileItsObjectiveIsInBaseAndFadesWhenItLeaves()
        {
            Racer("Lead", 0, m_lead);
            Play(EGameMode.CaptureTheFlag);
            Until(S.Intro);
            GDContraptionObjectiveObject flag = Spawn<GDContraptionObjectiveObject>("Flag", 0, new Vector3(0, 0, -100));
            MeshRenderer pedestal = new GameObject("Base").AddComponent<MeshRenderer>();
            // A material with a null shader, used only to read back the emission colour.
            pedestal.material = new Material((Shader)null);
            // Red while the flag is in its base and blue once it has left, blended over 0.5 s.
            Set(pedestal.gameObject.AddComponent<Art.GameObjectiveBaseAnimator>(), "m_objectiveBaseRenderer", pedestal, "m_stateOnEmissionColor", Color.red, "m_stateOffEmissionColor", Color.blue, "m_animDuration", 0.5f, "m_objectiveContraption", flag);
            RunFrames(1);
            // The flag has not moved, so after one frame the base shows the red state.
            Assert.Equal(Color.red, pedestal.material.GetColor("_EmissionColor"));

            SetField(flag, "m_state", GDContraptionObjectiveObject.EState.eDropped);
            // Once the flag is dropped, the base reaches blue after the 0.5 s blend.
            Assert.InRange(Until(() => pedestal.material.GetColor("_EmissionColor").Equals(Color.blue)), 0.45f, 0.55f);
        }
    }
}
