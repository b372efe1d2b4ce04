/*
 * Runs the vehicle-selection overlay, which lets the local players pick a vehicle before a match
 * or from inside one, shows the chosen cars as 3D previews with name pills, and counts down a
 * selection timer. Open reads the level context once and fixes the layout, camera and per-player
 * state. From then on GameUpdate runs each frame: it refreshes the timer texts, loads or swaps the
 * preview vehicles, updates the pills and animations, and moves the page through Selecting,
 * Waiting, Fading and Finished. There are two selection modes. In one, the lead persona uses the
 * base page's single selection. In local free selection, up to four players each drive their own
 * selection slot, indexed by lobby index. A choice is written to the persona's
 * DAOLobby.VehicleIndex and confirmed by setting VehicleLockedIndex, which the ready markers and
 * teammates' previews read back.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Engine;
using Engine.Audio;
using Engine.UI;
using GameDesign;
using Gameplay;
using Gameplay.Progression;
using Player;
using UnityEngine;
using DataAccessSystem = Engine.DataAccessSystem;

namespace UI
{
    public class OP_CarSelect : OverlayPage
    {
        /// <summary>
        /// Six matches the size of the pill, ready, loading and preview arrays, and one matches the
        /// one-car layout that Open picks for races and tutorials.
        /// </summary>
        public enum EConstants
        {
            MaxVehicles = 6,
            MaxVehiclesRace = 1
        }

        /// <summary>
        /// Stages only move forward. Selecting lasts until IsSelected is true during the
        /// VehicleSelection flow state. Waiting lasts at least m_minimumWaitAfterTimer and until
        /// the vehicle-selection flow state reports ready. Fading lasts until the UI fade is fully
        /// on. Finished does nothing further, and IsComplete reports it.
        /// </summary>
        public enum EStage
        {
            Selecting,
            Waiting,
            Fading,
            Finished
        }

        /// <summary>
        /// Each frame GameUpdate works out which of these m_textTimer should show, compares it with
        /// m_textTimerState, and rewrites the text only when the state or the displayed number
        /// changes.
        /// </summary>
        private enum ETextTimerState
        {
            Off,
            TimeRemaining,
            GameTime,
            Loading,
            WaitingForPlayers,
            RespawnReady
        }

        /// <summary>
        /// The same change-detection scheme as the timer state, applied to the title above the
        /// timer. Off clears the title text.
        /// </summary>
        private enum ETextTimerTitleState
        {
            Off,
            GameStart,
            PauseBattleEnds,
            Respawn
        }

        /// <summary>
        /// These hashes pick which set of button prompts SetActions shows: before or after
        /// confirming, solo or battle, local or racing.
        /// </summary>
        private readonly int c_localActionHash = HashUtils.HashString("local");
        private readonly int c_soloRacingActionHash = HashUtils.HashString("solo_racing");
        private readonly int c_soloSelectedActionHash = HashUtils.HashString("solo_selected");
        private readonly int c_soloUnselectedActionHash = HashUtils.HashString("solo_unselected");
        private readonly int c_soloBattleSelectedActionHash = HashUtils.HashString("solo_battle_selected");
        private readonly int c_soloBattleUnselectedActionHash = HashUtils.HashString("solo_battle_unselected");
        private readonly int c_localBeforeSelectionActionHash = HashUtils.HashString("local_before_selection");
        /// <summary>
        /// Seconds from Open to m_screenCloseDeadline. It is also the first value pushed to the
        /// time-remaining sound parameter.
        /// </summary>
        [ShowInUiEditor] public float m_selectionTimeLength = 10f;
        /// <summary>
        /// Minimum seconds the page stays in Waiting before it may start fading, measured with
        /// Time.deltaTime in m_timer.
        /// </summary>
        [ShowInUiEditor] public float m_minimumWaitAfterTimer = 1f;

        /// <summary>
        /// Open picks one of these three triples (pill, ready and loading positions) by player
        /// count. Each array's length matches its layout, so index i is the position for display
        /// slot i.
        /// </summary>
        [ShowInUiEditor] public GameObjectFixedArray m_positionsOneCar = new GameObjectFixedArray(1);
        [ShowInUiEditor] public GameObjectFixedArray m_readyOneCar = new GameObjectFixedArray(1);
        [ShowInUiEditor] public GameObjectFixedArray m_loadingOneCar = new GameObjectFixedArray(1);
        [ShowInUiEditor] public GameObjectFixedArray m_positionsFourCars = new GameObjectFixedArray(4);
        [ShowInUiEditor] public GameObjectFixedArray m_readyFourCars = new GameObjectFixedArray(4);
        [ShowInUiEditor] public GameObjectFixedArray m_loadingFourCars = new GameObjectFixedArray(4);
        [ShowInUiEditor] public GameObjectFixedArray m_positionsSixCars = new GameObjectFixedArray(6);
        [ShowInUiEditor] public GameObjectFixedArray m_readySixCars = new GameObjectFixedArray(6);
        [ShowInUiEditor] public GameObjectFixedArray m_loadingSixCars = new GameObjectFixedArray(6);

        /// <summary>
        /// All six of these are indexed by display slot, the order in which LoadVehicles and the
        /// pill methods meet qualifying lobby members. They are not indexed by lobby index.
        /// </summary>
        [ShowInUiEditor] public PlayerPillFixedArray m_playerPills = new PlayerPillFixedArray(6);
        [ShowInUiEditor] public GameObjectFixedArray m_playerReady = new GameObjectFixedArray(6);
        [ShowInUiEditor] public GameObjectFixedArray m_playerLoading = new GameObjectFixedArray(6);
        [ShowInUiEditor] public UiText m_textTimerTitle;
        [ShowInUiEditor] public UiText m_textTimer;
        [ShowInUiEditor] public UiText m_textMode;
        [ShowInUiEditor] public GameObject m_timerObject;
        /// <summary>
        /// Every loop over the vehicle buttons uses this array's Length, so the number of buttons
        /// comes from how the page is set up, not from a constant here.
        /// </summary>
        [ShowInUiEditor] public UiButtonVehicleExtendedArray m_vehicleButtons = new UiButtonVehicleExtendedArray(0);
        /// <summary>
        /// Indexed by lobby index 0 to 3 in local free selection, and by slot 0 alone otherwise.
        /// m_lastVehicle remembers the highlighted button's GameObject, and m_triggered records
        /// that the highlight has been written to the DAO.
        /// </summary>
        private GameObject[] m_lastVehicle = new GameObject[4];
        private bool[] m_triggered = new bool[4];

        public static readonly int c_pageId = HashUtils.HashString("OP_CarSelect");
        /// <summary>
        /// How long, in seconds, a highlight must stay on the same button before GameUpdate commits
        /// it. For example, resting on a button for 0.1 s and then moving resets the count, while
        /// resting 0.25 s or more writes that vehicle's index.
        /// </summary>
        private static float c_cooldownLength = 0.25f;
        /// <summary>
        /// Per-slot time accumulated while the same button stays highlighted and not yet triggered.
        /// It is reset whenever the highlighted button changes.
        /// </summary>
        private float[] m_cooldown = new float[4];
        /// <summary>
        /// Chooses which set of scene car positions LoadVehicle parents previews to. Open
        /// overwrites it before any preview loads.
        /// </summary>
        private UiFrontendWorldScene.EPosition m_numObjects = UiFrontendWorldScene.EPosition.OneCar;
        private StringBuilder m_stringBuilder = new StringBuilder(64);
        private StringBuilder m_gameTimeBuilder = new StringBuilder(64);
        /// <summary>
        /// Preview avatars by display slot. Ready mirrors whether that slot's persona has a locked
        /// vehicle, and Animating records whether the idle animation has been started, so
        /// UpdatePlayerVehicles acts only on changes.
        /// </summary>
        private GDAvatarVehicleObject[] m_currentVehicle = new GDAvatarVehicleObject[6];
        private bool[] m_currentVehicleAnimating = new bool[6];
        private bool[] m_currentVehicleReady = new bool[6];
        /// <summary>
        /// Set only in tutorial lobbies, to the vehicle index the persona had when the page opened.
        /// Close compares it with the final index, and -1 means nothing is cached.
        /// </summary>
        private int m_vehicleIndexOnOpen = -1;
        /// <summary>
        /// Per-lobby-index item to restore when that player backs out of a confirmed choice.
        /// </summary>
        private UiSelectable[] m_lastSelectableList = new UiSelectable[4];


        /// <summary>
        /// Per-lobby-index highlighted button in local free selection. A null entry means that
        /// player has confirmed, which is how GameHandleInput tells whether A or B applies.
        /// </summary>
        private UiSelectable[] m_selectableList = new UiSelectable[4];
        /// <summary>
        /// Per-lobby-index confirmed flags. IsSelected needs every local player's flag set before
        /// the stage can advance.
        /// </summary>
        private bool[] m_hasSelectedList = new bool[4];
        /// <summary>
        /// The last number written to the timer text. -1 forces the next numeric update to rewrite
        /// it, and text-only states set it back to -1 so that returning to a countdown shows the
        /// value at once.
        /// </summary>
        private float m_cachedTimeRemaining = -1f;

        private EStage m_stage;
        /// <summary>
        /// An absolute GameTime value: the open time plus m_selectionTimeLength. Online lobbies
        /// leave Selecting only once GameTime passes it.
        /// </summary>
        private float m_screenCloseDeadline;
        private float m_timer;
        /// <summary>
        /// Caps how many display slots LoadVehicles and the pill methods fill: 1, 4 or 6, chosen in
        /// Open.
        /// </summary>
        private int m_numPlayers;
        private UiFrontendWorldScene.ECamera m_numCameras;
        private GameObjectFixedArray m_pillPositions;
        private GameObjectFixedArray m_readyPositions;
        private GameObjectFixedArray m_loadingPositions;

        /// <summary>
        /// True only for a Local lobby with Free car selection, where each local player picks
        /// independently with their own pad.
        /// </summary>
        private bool m_useLocalSelection;
        /// <summary>
        /// Solo mode's confirmed button, kept so OnCancel can restore the highlight and GameUpdate
        /// can keep drawing it as selected after the base selection is cleared.
        /// </summary>
        private UiSelectable m_lastSelectable;
        private bool m_hasSelected;
        private GameLobbyGroup m_lobby;

        /// <summary>
        /// True for HotPursuitRace and TutorialRace. TimeIndicator uses it, with the time limit and
        /// overtime, to format the match clock, and GameUpdate redraws that clock every frame when
        /// it is set.
        /// </summary>
        private bool m_isRace;
        private float m_timeLimit;
        private float m_overtimeDuration;
        private ETextTimerTitleState m_textTimerTitleState;
        private ETextTimerState m_textTimerState;

        private GameModeProperties m_gameModeProperties;
        /// <summary>
        /// Null for tutorial and local lobbies, so only online sessions feed the remaining seconds
        /// to audio.
        /// </summary>
        private SoundParameter m_timeRemainingParameter;
        /// <summary>
        /// Created in Open with a default description. PlaySelectEmote swaps its description and
        /// Close stops and unlinks it.
        /// </summary>
        private SoundEvent m_emoteSoundEvent;


        public override int GetPageId()
        {
            return c_pageId;
        }

        /// <summary>
        /// Open reads the lobby type, game mode and archetype once and derives everything else from
        /// them. The frontend scene is requested before the camera is looked up. Per-player arrays
        /// are cleared before the selections are rebuilt. SelectVehicles, LoadVehicles and
        /// SetPlayerPills run last because they depend on the layout and selection state set above.
        /// </summary>
        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);
            Focus = true;

            var levelFlow = LevelFlow.Instance();
            var levelFlowState = levelFlow.CurrentState;
            var levelLoadingContext = LevelLoadingContext.Instance();
            var lobbyType = levelLoadingContext.LobbyType;
            var gameMode = levelLoadingContext.GameMode;
            var gameArchetype = levelLoadingContext.GameArchetype;

            var localPlayerEntrant = EntrantSystem.Instance().LocalLeadEntrant;
            var localPlayerPersona = localPlayerEntrant != null ? localPlayerEntrant.Persona : null;

            m_lobby = PersonaManager.Instance().GameLobby;

            // The active race flow is used while choosing the first vehicle (the VehicleSelection
            // flow state), and the inactive one in any other flow state. Close stops the flow
            // using the same test.
            FlowType flow = levelFlowState == ELevelFlowState.VehicleSelection ? FlowType.FlowType_Race_Active :  FlowType.FlowType_Race_Inactive;
            AudioSystem.Instance().m_flowManager.StartFlow(flow);
            
            // Pad rumble stays off while the page is open. Close turns it back on for the same
            // persona.
            if (localPlayerPersona != null)
            {
                localPlayerPersona.SetPadRumbleActive(false);
            }
            // Outside the first selection, the player's recovery is blocked while the menu is up.
            // Close lifts this under the same condition.
            if (levelFlowState != ELevelFlowState.VehicleSelection && localPlayerEntrant != null)
            {
                localPlayerEntrant.Recovery.SetPreventRecovery(true);
            }

            // Close the hud if we're in vehicle selection.
            if (levelFlowState == ELevelFlowState.VehicleSelection)
            {
                OverlaySystem.Instance().Close(OP_HUD.c_pageId, null, false);
            }

            // Determine if this is a race.
            m_isRace = gameMode == EGameMode.HotPursuitRace || gameMode == EGameMode.TutorialRace;
            m_timeLimit = levelLoadingContext.TimeLimit;
            m_gameModeProperties = GameModeSpecificProperties.GetCurrentGameModeProperties();
            m_overtimeDuration = m_gameModeProperties.OvertimeDuration;

            // Only online lobbies get the time-remaining sound parameter and the timer-started
            // actions. Close runs the matching timer-stopped actions under the same lobby test.
            if (lobbyType != ELobbyType.Tutorial && lobbyType != ELobbyType.Local)
            {
                var audioEventCache = GameAssetSystem.GetAsset<UiAudioEventCache>();
                if (audioEventCache != null && m_gameModeProperties.TimeRemainingParameter.Length > 0)
                {
                    m_timeRemainingParameter = audioEventCache.GetSoundParameter(m_gameModeProperties.TimeRemainingParameter);
                    if(m_timeRemainingParameter != null)
                    {
                        m_timeRemainingParameter.Set(m_selectionTimeLength);
                    }
                }

                if (m_gameModeProperties != null && m_gameModeProperties.TimerStartedActions != null)
                {
                    var context = new GDContext();
                    m_gameModeProperties.TimerStartedActions.Execute(ref context);
                }
            }
            else
            {
                m_timeRemainingParameter = null;
            }

            // This one event is reused for every select emote, so only one emote sound plays at a
            // time.
            var uiSoundEventDesc = new SoundEventDescription();
            m_emoteSoundEvent = UiAudio.CreateUISoundEvent(uiSoundEventDesc);

            // Set the name of the mode.
            if (m_textMode != null)
            {
                if(m_gameModeProperties != null)
                {
                    m_textMode.text = m_gameModeProperties.LocalisationTag;
                }
            }

            // Set the initial text on the titles and timers.
            if(m_textTimerTitle != null)
            {
                m_textTimerTitle.text = string.Empty;
                m_textTimerTitleState = ETextTimerTitleState.Off;
            }

            if(m_textTimer != null)
            {
                m_textTimer.text = string.Empty;
                m_textTimerState = ETextTimerState.Off;
            }

            // Kick off the loading of the screen we want.
            FrontendWorldSceneSystem.Instance().OpenSceneBasedOnCurrentLevel();

            // Determine how many players we have, to work out which scene we want.
            if (lobbyType == ELobbyType.Local)
            {
                if (gameMode == EGameMode.HotPursuitRace)
                {
                    m_numPlayers = 1;
                    m_numCameras = UiFrontendWorldScene.ECamera.OneCar;
                    m_numObjects = UiFrontendWorldScene.EPosition.OneCar;
                    m_pillPositions = m_positionsOneCar;
                    m_readyPositions = m_readyOneCar;
                    m_loadingPositions = m_loadingOneCar;
                }
                else
                {
                    m_numPlayers = 4;
                    m_numCameras = UiFrontendWorldScene.ECamera.FourCars;
                    m_numObjects = UiFrontendWorldScene.EPosition.FourCars;
                    m_pillPositions = m_positionsFourCars;
                    m_readyPositions = m_readyFourCars;
                    m_loadingPositions = m_loadingFourCars;
                }
            }
            else if (lobbyType == ELobbyType.Tutorial)
            {
                m_numPlayers = 1;
                m_numCameras = UiFrontendWorldScene.ECamera.OneCar;
                m_numObjects = UiFrontendWorldScene.EPosition.OneCar;
                m_pillPositions = m_positionsOneCar;
                m_readyPositions = m_readyOneCar;
                m_loadingPositions = m_loadingOneCar;
            }
            else if (gameArchetype == EGameArchetype.Battle)
            {
                m_numPlayers = 6;
                m_numCameras = UiFrontendWorldScene.ECamera.SixCars;
                m_numObjects = UiFrontendWorldScene.EPosition.SixCars;
                m_pillPositions = m_positionsSixCars;
                m_readyPositions = m_readySixCars;
                m_loadingPositions = m_loadingSixCars;
            }
            else
            {
                m_numPlayers = 1;
                m_numCameras = UiFrontendWorldScene.ECamera.OneCar;
                m_numObjects = UiFrontendWorldScene.EPosition.OneCar;
                m_pillPositions = m_positionsOneCar;
                m_readyPositions = m_readyOneCar;
                m_loadingPositions = m_loadingOneCar;
            }

            // Set the used scene's camera as the current camera.
            var frontendScene = FrontendWorldSceneSystem.Instance().GetCurrentScene();
            if (frontendScene != null)
            {
                // The scene camera matching the layout is installed on the UI camera and made
                // current. Close switches back to GameCamera0.
                UiFrontendWorldScene.UiSceneCamera sceneCamera = frontendScene.GetSceneCamera(m_numCameras);
                if (sceneCamera != null)
                {
                    CameraManager.Instance().SetCameraLogic(GetCameraId(), sceneCamera.m_logic, null, 0);
                    CameraManager.Instance().SetPostProcessLogic(GetCameraId(), sceneCamera.m_postProcess);
                    EngineUiModule.Instance().SetCurrentCamera(GetCameraId());
                }
            }

            SetStage(EStage.Selecting);
            // The deadline is absolute, so a page opened at GameTime 50 with the default 10 s
            // length closes online selection once GameTime passes 60.
            m_screenCloseDeadline = (float) GameTime.Time + m_selectionTimeLength;

            // Clears the hover debounce for all four slots so nothing carries over from a previous
            // opening.
            for (int i = 0; i < 4; i++)
            {
                m_cooldown[i] = 0;
                m_triggered[i] = false;
                m_lastVehicle[i] = null;
            }

            m_useLocalSelection = (lobbyType == ELobbyType.Local &&
                                   levelLoadingContext.CarSelection == ECarSelection.Free);
            m_hasSelected = false;
            m_lastSelectable = null;

            for (int i = 0; i < 4; i++)
            {
                m_selectableList[i] = null;
                m_lastSelectableList[i] = null;
                m_hasSelectedList[i] = false;
            }

            // An empty allowed list means every vehicle is allowed. Otherwise a button is enabled
            // only if its VehicleName exactly matches an entry. For example, a list containing
            // only "X" disables every button whose name is not "X".
            List<string> allowedVehicles = levelLoadingContext.AllowedVehicles;
            int numVehicles = allowedVehicles.Count;

            int numObjects = m_vehicleButtons.Length;
            for (int i = 0; i < numObjects; i++)
            {
                string displayName = m_vehicleButtons[i].m_vehicleProperties.VehicleName;

                bool allowNotInList = numVehicles == 0;
                bool found = allowNotInList;
                for (int j = 0; j < numVehicles && !found; j++)
                {
                    if (displayName == allowedVehicles[j])
                    {
                        found = true;
                    }
                }

                if (found)
                {
                    // Enable.
                    m_vehicleButtons[i].interactable = true;
                }
                else
                {
                    // Disable.
                    m_vehicleButtons[i].interactable = false;
                }

                if (m_vehicleButtons[i])
                {
                    m_vehicleButtons[i].Set(true);
                }

                if (m_vehicleButtons[i])
                {
                    // In local free selection the buttons get the shared per-player arrays so they
                    // can reflect each player's highlight. Otherwise they get null and rely on the
                    // base page's single selection.
                    if (m_useLocalSelection)
                    {
                        m_vehicleButtons[i].SetSelectableList(m_selectableList, m_lastSelectableList);
                    }
                    else
                    {
                        m_vehicleButtons[i].SetSelectableList(null, null);
                    }
                }
            }

            // Mid-match selection starts with the racing prompts. At match start, the prompts
            // depend on whether the archetype is Battle.
            if (!m_useLocalSelection)
            {
                if (levelFlowState != ELevelFlowState.VehicleSelection)
                {
                    SetActions(c_soloRacingActionHash);
                }
                else if (gameArchetype == EGameArchetype.Battle)
                {
                    SetActions(c_soloBattleUnselectedActionHash);
                }
                else
                {
                    SetActions(c_soloUnselectedActionHash);
                }
                // The highlight starts on the button for the persona's current vehicle. Recording
                // its GameObject as the last vehicle makes the first GameUpdate count the 0.25 s
                // cooldown straight away instead of first resetting it.
                var selected = GetCurrentSelectedFromPersonaVehicleIndex(localPlayerPersona);
                SetSelected(selected, false);
                m_lastVehicle[0] = selected.gameObject;
            }
            else
            {
                // Not matter which is shown, this is just the default actions.
                SetActions(c_localBeforeSelectionActionHash);

                // Each local, non-NPC member with lobby index 0 to 3 gets its own starting
                // highlight from its current vehicle, in its own slot.
                int count = m_lobby.MemberCount;
                for (int i = 0; i < count; i++)
                {
                    Persona persona = m_lobby.GetMemberByArrayIndex(i);
                    if (persona.IsLocal && !persona.IsNPC)
                    {
                        int lobbyIndex = persona.LobbyIndex;
                        if (lobbyIndex >= 0 && lobbyIndex < 4)
                        {
                            var selected = GetCurrentSelectedFromPersonaVehicleIndex(persona);
                            SetSelected(lobbyIndex, selected, false);
                            m_lastVehicle[lobbyIndex] = selected.gameObject;
                        }
                    }
                }
            }

            // Preview slots start empty, and LoadVehicles refills them from the DAO state.
            for (int i = 0; i < 6; i++)
            {
                m_currentVehicle[i] = null;
                m_currentVehicleReady[i] = false;
                m_currentVehicleAnimating[i] = false;
            }

            // need to cache what vehicle index the player used to start the tutorial with
            if (lobbyType == ELobbyType.Tutorial && localPlayerEntrant != null)
            {
                DAOLobby daoLobby = localPlayerEntrant.Persona.GetDAO<DAOLobby>();
                m_vehicleIndexOnOpen = daoLobby.VehicleIndex;
            }

            // Because every m_triggered flag was just cleared, SelectVehicles writes each starting
            // highlight back to the DAO and sets its flag. LoadVehicles can then spawn the
            // previews on the first call instead of waiting out the cooldown.
            SelectVehicles();
            LoadVehicles();
            SetPlayerPills();
        }

        /// <summary>
        /// Close undoes Open: it stops the audio flow, closes the scene, hides the pills, destroys
        /// the previews, restores rumble and recovery, and reopens the HUD during first selection.
        /// It then runs the game-mode timer-stopped actions and releases the emote sound.
        /// </summary>
        public override void Close(UiPage causativePage, bool force = false)
        {
            var oms = OverlaySystem.Instance();
            var lobbyType = LevelLoadingContext.Instance().LobbyType;
            var levelFlowState = LevelFlow.Instance().CurrentState;
            var localPlayerEntrant = EntrantSystem.Instance().LocalLeadEntrant;
            var localPlayerPersona = localPlayerEntrant != null ? localPlayerEntrant.Persona : null;

            FlowType flow = levelFlowState == ELevelFlowState.VehicleSelection ? FlowType.FlowType_Race_Active : FlowType.FlowType_Race_Inactive;
            AudioSystem.Instance().m_flowManager.StopFlow(flow);
            // Close the scene.
            FrontendWorldSceneSystem.Instance().CloseScene();

            UnsetPlayerPills();

            if (localPlayerPersona != null)
            {
                localPlayerPersona.SetPadRumbleActive(true);
            }

            // Only the first m_numPlayers slots can hold previews, because LoadVehicles never
            // fills slots beyond that count.
            int count = m_numPlayers;
            for (int i = 0; i < count; i++)
            {
                if (m_currentVehicle[i] != null)
                {
                    AvatarVehicleModule.Instance().DestroyAvatarVehicle(m_currentVehicle[i]);
                    m_currentVehicle[i] = null;
                    m_currentVehicleAnimating[i] = false;
                    m_currentVehicleReady[i] = false;
                }
            }

            if (oms.IsPageOpen(OP_AbilitiesHelp.c_pageId))
            {
                oms.Close(OP_AbilitiesHelp.c_pageId);
            }

            // Reopen the HUD, if we're in vehicle selection.
            if (levelFlowState == ELevelFlowState.VehicleSelection)
            {
                oms.Open(OP_HUD.c_pageId);
            }

            // Run the race start actions.
            if (lobbyType != ELobbyType.Tutorial && lobbyType != ELobbyType.Local &&!oms.IsPageOpen(OP_RespawnTimer.c_pageId) &&
                m_gameModeProperties != null)
            {
                if (m_gameModeProperties.TimerStoppedActions != null)
                {
                    var context = new GDContext();
                    m_gameModeProperties.TimerStoppedActions.Execute(ref context);
                }
            }

            if(m_emoteSoundEvent != null)
            {
                m_emoteSoundEvent.Stop(true);
                m_emoteSoundEvent.Unlink();
                m_emoteSoundEvent = null;
            }

            // This applies to mid-match selection only. The player's recovery is re-enabled, and
            // in tutorials the vehicle is destroyed with an instant respawn if the index changed.
            // For example, opening with index 2 and leaving with 2 keeps the vehicle, while
            // leaving with 3 respawns it.
            if (levelFlowState != ELevelFlowState.VehicleSelection)
            {
                // Make the player vulnerable.
                if (localPlayerEntrant != null)
                {
                    localPlayerEntrant.Recovery.SetPreventRecovery(false);
                }

                // Destroy tutorial vehicles.
                if (lobbyType == ELobbyType.Tutorial)
                {
                    bool destroyTutorialVehicle = false;
                    if (localPlayerPersona != null)
                    {
                        DAOLobby daoLobby = localPlayerPersona.GetDAO<DAOLobby>();
                        destroyTutorialVehicle = !(m_vehicleIndexOnOpen == daoLobby.VehicleIndex);
                    }

                    GDVehicleObject vehicleObject = localPlayerEntrant != null ? localPlayerEntrant.Vehicle : null;
                    if (vehicleObject != null && destroyTutorialVehicle)
                    {
                        GDContext context = vehicleObject.Context;
                        vehicleObject.SetStatus(GDObjectStatus.Destroyed, GDStatusChangeType.InstantRespawn, ref context);
                    }
                }
            }

            // Clears the tutorial cache so a later opening outside a tutorial cannot compare
            // against a stale index.
            m_vehicleIndexOnOpen = -1;

            // Put the camera back into follow mode.
            EngineUiModule.Instance().SetCurrentCamera(CameraID.GameCamera0);

            m_lobby = null;

            Focus = false;
            base.Close(causativePage, force);
        }


        /// <summary>
        /// Input is handled only during Selecting. In local free selection, the persona argument
        /// only gates entry, and every local player's own pad is read instead. Pressing A on a
        /// highlight commits it, remembers it, clears the highlight and locks the DAO. Pressing B
        /// while the highlight is null reverses all of that. In solo mode the base page handles
        /// input.
        /// </summary>
        public override void GameHandleInput(Persona persona)
        {
            if (persona != null && m_stage == EStage.Selecting)
            {
                if (m_useLocalSelection)
                {
                    int count = m_lobby.MemberCount;
                    for (int i = 0; i < count; i++)
                    {
                        Persona currentPersona = m_lobby.GetMemberByArrayIndex(i);
                        if (currentPersona.IsLocal && !currentPersona.IsNPC)
                        {
                            int lobbyIndex = currentPersona.LobbyIndex;
                            if (lobbyIndex >= 0 && lobbyIndex < 4)
                            {
                                UiGamePad gamePad = currentPersona.InputCollector.UiGamePad;
                                UiSelectable selected = m_selectableList[lobbyIndex];
                                if (selected != null)
                                {
                                    // The pad input goes to this player's highlighted button, so
                                    // each player moves only their own highlight.
                                    selected._HandleInput(currentPersona);
                                    if (gamePad._GetButtonPressed(CommonGamePad.CommonButtons.BUTTON_A))
                                    {
                                        SelectVehicle(currentPersona, m_selectableList[lobbyIndex], ref m_triggered[lobbyIndex]);

                                        m_lastSelectableList[lobbyIndex] = m_selectableList[lobbyIndex];

                                        UiButton uiButton = m_selectableList[lobbyIndex] as UiButton;
                                        if (uiButton != null)
                                        {
                                            uiButton.TriggerPressAudio();
                                        }

                                        // Clearing the highlight marks the player as confirmed.
                                        // From the next frame this slot takes the B branch below
                                        // instead of accepting A again.
                                        SetSelected(lobbyIndex, null, false);
                                        SetSelectionLocked(currentPersona, true);
                                        m_hasSelectedList[lobbyIndex] = true;
                                    }
                                }
                                else
                                {
                                    if (gamePad._GetButtonPressed(CommonGamePad.CommonButtons.BUTTON_B))
                                    {
                                        m_hasSelectedList[lobbyIndex] = false;
                                        SetSelectionLocked(currentPersona, false);
                                        SetSelected(lobbyIndex, m_lastSelectableList[lobbyIndex], false);
                                        m_lastSelectableList[lobbyIndex] = null;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    base.GameHandleInput(persona);
                }
            }
        }


        /// <summary>
        /// The per-frame order is: work out and write the timer texts, refresh the button visuals,
        /// sync the previews and pills from DAO state, then advance the stage machine.
        /// </summary>
        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);

            float timeRemaining = 0.0f;
            var textState = ETextTimerState.Off;
            var textTitleState = ETextTimerTitleState.Off;
            var lobbyType = LevelLoadingContext.Instance().LobbyType;

            // Update texts.
            if(lobbyType == ELobbyType.Tutorial || lobbyType == ELobbyType.Local)
            {
                if(m_timerObject.activeSelf)
                {
                    m_timerObject.SetActive(false);
                }
            }
            else
            {
                if(!m_timerObject.activeSelf)
                {
                    m_timerObject.SetActive(true);
                }

                if(LevelFlow.Instance().CurrentState == ELevelFlowState.VehicleSelection)
                {
                    if(m_textTimerTitle != null)
                    {
                        textTitleState = ETextTimerTitleState.GameStart;
                    }

                    if (m_textTimer != null)
                    {
                        // If we're waiting for other players to select, show a timer.
                        if(m_stage == EStage.Selecting)
                        {
                            textState = ETextTimerState.TimeRemaining;
                            // The shown number is the seconds left plus one, truncated and clamped
                            // at zero. For example, with a deadline of 100 at GameTime 93.4, the
                            // result is 7.6, shown as 7; at 99.5 it is 1.5, shown as 1; and from
                            // 101 onward it is 0.
                            timeRemaining = (int)Mathf.Max(m_screenCloseDeadline - (float)GameTime.Time + 1f, 0f);
                            if(m_timeRemainingParameter != null)
                            {
                                m_timeRemainingParameter.Set(timeRemaining);
                            }
                        }
                        else
                        {
                            // Once selection is over, the timer shows a word instead of a number:
                            // loading for local lobbies, waiting for players otherwise.
                            m_cachedTimeRemaining = -1;
                            if(LevelLoadingContext.Instance().LobbyType == ELobbyType.Local)
                            {
                                textState = ETextTimerState.Loading;
                            }
                            else
                            {
                                textState = ETextTimerState.WaitingForPlayers;
                            }
                        }
                    }
                }
                else
                {
                    // Are we racing?
                    GDEntrantObject lobbyEntrant = EntrantSystem.Instance().LocalLeadEntrant;
                    // Counts as racing when there is no lead entrant or its recovery is off.
                    // Otherwise the player is respawning, which switches both the title and the
                    // timer.
                    bool racing = lobbyEntrant == null || lobbyEntrant.Recovery.State == VehicleRecoveryLogic.EState.Off;

                    if(m_textTimerTitle != null)
                    {
                        if(racing)
                        {
                            textTitleState = ETextTimerTitleState.PauseBattleEnds;
                        }
                        else
                        {
                            textTitleState = ETextTimerTitleState.Respawn;
                        }
                    }

                    if (m_textTimer != null)
                    {
                        // Update timer.
                        if(racing)
                        {
                            // We're racing, show game time.
                            textState = ETextTimerState.GameTime;
                            timeRemaining = TimeIndicator.GetGameTimeRemaining(m_isRace, m_timeLimit, m_overtimeDuration);

                        }
                        else
                        {
                            // We're waiting to respawn, show respawn timer.
                            float respawnTimerRemaining = lobbyEntrant.Recovery.RecoveryLogic.RespawnCountdownTimer;
                            
                            // A negative countdown means the respawn is available now. Otherwise
                            // the shown value rounds up, so 2.3 s remaining displays as 3.
                            if(respawnTimerRemaining < 0.0f)
                            {
                                m_cachedTimeRemaining = -1;
                                textState = ETextTimerState.RespawnReady;
                            }
                            else
                            {
                                textState = ETextTimerState.TimeRemaining;
                                timeRemaining = (int) respawnTimerRemaining + 1;
                                if(m_timeRemainingParameter != null)
                                {
                                    m_timeRemainingParameter.Set(respawnTimerRemaining);
                                }
                            }
                        }
                    }
                }
            }

            // Set the title and timer text if we've got new values.
            if (m_textTimerTitle != null && m_textTimerTitleState != textTitleState)
            {
                m_textTimerTitleState = textTitleState;
                switch(textTitleState)
                {
                    case ETextTimerTitleState.GameStart:
                    {
                        m_textTimerTitle.SetTranslation(Engine.Localisation.GetTranslation("lng_race_starts_in"));
                        break;
                    }
                    case ETextTimerTitleState.PauseBattleEnds:
                    {
                        m_textTimerTitle.SetTranslation(Engine.Localisation.GetTranslation("lng_pause_battle_ends"));
                        break;
                    }
                    case ETextTimerTitleState.Respawn:
                    {
                        m_textTimerTitle.SetTranslation(Engine.Localisation.GetTranslation("lng_respawn_in"));
                        break;
                    }
                    case ETextTimerTitleState.Off:
                    default:
                    {
                        m_textTimerTitle.text = string.Empty;
                        break;
                    }
                }
            }

            if (m_textTimer != null)
            {
                // Set the timer value.
                switch (textState)
                {
                    case ETextTimerState.Off:
                    default:
                    {
                        if (m_textTimerState != textState)
                        {
                            m_cachedTimeRemaining = -1;
                            m_textTimerState = textState;
                            m_textTimer.text = string.Empty;
                        }
                        break;
                    }
                    case ETextTimerState.Loading:
                    {
                        if (m_textTimerState != textState)
                        {
                            m_cachedTimeRemaining = -1;
                            m_textTimerState = textState;
                            m_textTimer.SetTranslation(Engine.Localisation.GetTranslation("lng_loading"));
                        }
                        break;
                    }
                    case ETextTimerState.WaitingForPlayers:
                    {
                        if (m_textTimerState != textState)
                        {
                            m_cachedTimeRemaining = -1;
                            m_textTimerState = textState;
                            m_textTimer.SetTranslation(Engine.Localisation.GetTranslation("lng_waiting_for_players"));
                        }
                        break;
                    }
                    case ETextTimerState.RespawnReady:
                    {
                        if (m_textTimerState != textState)
                        {
                            m_cachedTimeRemaining = -1;
                            m_textTimerState = textState;
                            m_textTimer.SetTranslation(Engine.Localisation.GetTranslation("lng_respawn_ready"));
                        }
                        break;
                    }
                    case ETextTimerState.GameTime:
                    {    // If it's a pursuit, always update the timer, as it counts up.
                        // If it's a race, only update if the number of seconds has changed.
                        if (m_isRace || ((int)timeRemaining != m_cachedTimeRemaining))
                        {
                            // The cache stores whole seconds, so in a pursuit the text is rebuilt
                            // only when the second changes, while a race rebuilds it every frame.
                            m_cachedTimeRemaining = (int)timeRemaining;
                            TimeIndicator.GetGameTimeText(timeRemaining, m_isRace, m_timeLimit, m_overtimeDuration, m_gameTimeBuilder);
                            m_textTimer.SetTranslation(m_gameTimeBuilder.ToString());
                        }
                        break;
                    }
                    case ETextTimerState.TimeRemaining:
                    {
                        // Only update if the number of seconds has changed.
                        if (timeRemaining != m_cachedTimeRemaining)
                        {
                            m_cachedTimeRemaining = timeRemaining;
                            m_stringBuilder.Length = 0;
                            m_stringBuilder.Append(m_cachedTimeRemaining);
                            m_stringBuilder.Append("s");
                            m_textTimer.SetTranslation(m_stringBuilder.ToString());
                        }

                        break;
                    }
                }
            }


            // In solo mode the base page's current selectable shows as highlighted and
            // m_lastSelectable as chosen. After confirming, the base selection is null, so only
            // the chosen state remains.
            if (!m_useLocalSelection)
            {
                int count = m_vehicleButtons.Length;
                for (int i = 0; i < count; i++)
                {
                    bool selectable = (CurrentSelectable == m_vehicleButtons[i]);
                    bool selected = (m_lastSelectable == m_vehicleButtons[i]);
                    m_vehicleButtons[i].SetSelectable(selectable, selected);
                }
            }

            // Runs every frame so the previews, pills and idle animations follow DAO changes,
            // including those from remote teammates.
            LoadVehicles();
            UpdatePlayerPills();
            UpdatePlayerVehicles();

            switch (m_stage)
            {
                case EStage.Selecting:
                {
                    if (!m_useLocalSelection)
                    {
                        // This is the hover debounce. A new button resets the count, and staying
                        // on the same one for c_cooldownLength writes its vehicle once, which lets
                        // LoadVehicles show the previewed car before the player confirms.
                        if (m_currentSelected != null)
                        {
                            if (m_lastVehicle[0] != m_currentSelected.gameObject)
                            {
                                m_cooldown[0] = 0;
                                m_triggered[0] = false;
                                m_lastVehicle[0] = m_currentSelected.gameObject;
                            }
                            else if (!m_triggered[0])
                            {
                                m_cooldown[0] += Time.deltaTime;
                                if (m_cooldown[0] >= c_cooldownLength)
                                {
                                    SelectVehicle(PersonaManager.Instance().LocalLeadPersona, m_currentSelected, ref m_triggered[0]);
                                }
                            }

                        }
                    }
                    else
                    {
                        int count = m_lobby.MemberCount;
                        for (int i = 0; i < count; i++)
                        {
                            Persona persona = m_lobby.GetMemberByArrayIndex(i);
                            if (persona.IsLocal && !persona.IsNPC)
                            {
                                int lobbyIndex = persona.LobbyIndex;
                                if (lobbyIndex >= 0 && lobbyIndex < 4)
                                {
                                    // This checks the same debounce per local player. Slots whose
                                    // highlight is null have already confirmed and are skipped.
                                    if (m_selectableList[lobbyIndex])
                                    {
                                        if (m_lastVehicle[lobbyIndex] != m_selectableList[lobbyIndex].gameObject)
                                        {
                                            m_cooldown[lobbyIndex] = 0;
                                            m_triggered[lobbyIndex] = false;
                                            m_lastVehicle[lobbyIndex] = m_selectableList[lobbyIndex].gameObject;
                                        }
                                        else if (!m_triggered[lobbyIndex])
                                        {
                                            m_cooldown[lobbyIndex] += Time.deltaTime;
                                            if (m_cooldown[lobbyIndex] >= c_cooldownLength)
                                            {
                                                SelectVehicle(persona, m_selectableList[lobbyIndex], ref m_triggered[lobbyIndex]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // In local free selection, the confirmed prompts show as soon as any one local
                    // player has confirmed.
                    if (m_useLocalSelection)
                    {
                        int count = m_lobby.MemberCount;
                        bool anySelected = false;
                        for (int i = 0; i < count; i++)
                        {
                            Persona persona = m_lobby.GetMemberByArrayIndex(i);
                            if (persona.IsLocal && !persona.IsNPC)
                            {
                                int lobbyIndex = persona.LobbyIndex;
                                if (lobbyIndex >= 0 && lobbyIndex < 4)
                                {
                                    if (m_hasSelectedList[lobbyIndex])
                                    {
                                        anySelected = true;
                                    }
                                }
                            }
                        }

                        if (anySelected)
                        {
                            SetActions(c_localActionHash);
                        }
                        else
                        {
                            SetActions(c_localBeforeSelectionActionHash);
                        }
                    }

                    // Time to move on?
                    if (LevelFlow.Instance().CurrentState == ELevelFlowState.VehicleSelection && IsSelected())
                    {
                        SetStage(EStage.Waiting);
                    }
                    break;
                }
                case EStage.Waiting:
                {
                    m_timer += Time.deltaTime;
                    if (m_timer >= m_minimumWaitAfterTimer)
                    {
                        bool transition = true;
                        if (LevelFlow.Instance().CurrentState == ELevelFlowState.VehicleSelection)
                        {
                            // Waiting also holds until the vehicle-selection flow state reports
                            // ready. When the state lookup returns null, or outside that flow
                            // state, the minimum wait alone decides.
                            var state =
                                LevelFlow.Instance().GetState(ELevelFlowState.VehicleSelection) as
                                    LevelFlowStateCommonVehicleSelection;
                            if (state != null && !state.IsReady())
                            {
                                transition = false;
                            }
                        }

                        if (transition)
                        {
                            SetStage(EStage.Fading);
                        }
                    }

                    break;
                }
                case EStage.Fading:
                {
                    // Finished is entered only after the fade has fully covered the screen, so
                    // anything that then closes the page or reads IsComplete happens behind the
                    // fade.
                    if (EngineUiModule.Instance().IsUIFadeFullyOn())
                    {
                        SetStage(EStage.Finished);
                    }
                    break;
                }
                case EStage.Finished:
                {
                    break;
                }
            }
        }


        public override CameraID GetCameraId()
        {
            return CameraID.UiCamera0;
        }


        /// <summary>
        /// This is the per-slot version of the base selection. An item is stored only if it is null
        /// or owned by this page; the old item is deselected and the new one selected. The method
        /// returns true whenever the item differs from the current one, even when an item owned by
        /// another page is refused.
        /// </summary>
        public override bool SetSelected(int id, UiSelectable item, bool force = true)
        {
            bool stateChanged = false;
            if (m_selectableList[id] != item)
            {
                if (item == null || item.GetOwnerPage() == this)
                {
                    UiSelectable selectedOld = m_selectableList[id];
                    m_selectableList[id] = item;

                    if (selectedOld != null)
                    {
                        selectedOld.OnDeselect(false);
                    }

                    if (m_selectableList[id] != null)
                    {
                        m_selectableList[id].OnSelect(false);
                    }
                }

                stateChanged = true;
            }

            return stateChanged;
        }


        /// <summary>
        /// There are three rules. In local free selection, every local player in slots 0 to 3 must
        /// have confirmed, which is true at once if there are none. In other Local lobbies, the
        /// solo confirm flag decides. Online, only passing the deadline counts, so confirming early
        /// just waits.
        /// </summary>
        public bool IsSelected()
        {
            bool allPlayersSelected = true;
            if (m_useLocalSelection)
            {
                int count = m_lobby.MemberCount;
                for (int i = 0; i < count; i++)
                {
                    Persona currentPersona = m_lobby.GetMemberByArrayIndex(i);
                    if (currentPersona.IsLocal && !currentPersona.IsNPC)
                    {
                        int lobbyIndex = currentPersona.LobbyIndex;
                        if (lobbyIndex >= 0 && lobbyIndex < 4)
                        {
                            if (!m_hasSelectedList[lobbyIndex])
                            {
                                allPlayersSelected = false;
                            }
                        }
                    }
                }
            }
            else if (LevelLoadingContext.Instance().LobbyType == ELobbyType.Local)
            {
                allPlayersSelected = m_hasSelected;
            }
            else
            {
                allPlayersSelected = (float)GameTime.Time > m_screenCloseDeadline;
            }

            return allPlayersSelected;
        }

        public bool IsComplete()
        {
            return m_stage == EStage.Finished;
        }
        
        /// <summary>
        /// Entering a stage runs its one-time work. Waiting finalises AI choices, commits the
        /// current highlights and force-locks anyone who has not confirmed. Fading starts the UI
        /// fade. Finished closes the page and lifts the fade only outside first selection, and
        /// otherwise just leaves IsComplete true.
        /// </summary>
        private void SetStage(EStage stage)
        {
            m_stage = stage;

            switch (m_stage)
            {
                case EStage.Selecting:
                    {
                        break;
                    }
                case EStage.Waiting:
                    {
                        // SelectVehicles runs after the AI choices are set up, so each player's
                        // final highlight is written before the locks below copy VehicleIndex into
                        // VehicleLockedIndex.
                        LevelLoadingContext.Instance().SetupAiVehicleChoice();

                        SelectVehicles();

                        m_timer = 0;

                        if (!m_useLocalSelection)
                        {
                            if (!m_hasSelected)
                            {
                                m_lastSelectable = CurrentSelectable;
                                SetSelected(null, false);
                                SetSelectionLocked(PersonaManager.Instance().LocalLeadPersona, true);
                                m_hasSelected = true;
                            }
                        }
                        else
                        {
                            // All four slots are visited whether occupied or not. A lock is
                            // applied only where a persona exists at that lobby index, but the
                            // confirmed flag is set for every slot.
                            int count = 4;
                            for (int i = 0; i < count; i++)
                            {
                                if (!m_hasSelectedList[i])
                                {
                                    m_lastSelectableList[i] = m_selectableList[i];
                                    SetSelected(i, null, false);
                                    Persona persona = m_lobby.GetMemberByLobbyIndex(i);
                                    if (persona != null)
                                    {
                                        SetSelectionLocked(persona, true);
                                    }

                                    m_hasSelectedList[i] = true;
                                }
                            }
                        }


                        SetActions();
                        break;
                    }
                case EStage.Fading:
                    {
                        EngineUiModule.Instance().TriggerUIFadeOn();
                        break;
                    }
                case EStage.Finished:
                    {
                        if (LevelFlow.Instance().CurrentState != ELevelFlowState.VehicleSelection)
                        {
                            OverlaySystem.Instance().Close(c_pageId);
                            EngineUiModule.Instance().TriggerUIFadeOff();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// This is the solo confirm. It writes the highlighted vehicle, remembers it, clears the
        /// highlight and locks the DAO. Mid-match it also queues the new vehicle on the entrant's
        /// recovery and starts fading at once; at match start it only switches to the waiting
        /// prompts.
        /// </summary>
        [UiActionable]
        public void OnSelect()
        {
            if (!m_useLocalSelection && !m_hasSelected)
            {
                SelectVehicles();

                m_lastSelectable = CurrentSelectable;
                SetSelected(null, false);
                SetSelectionLocked(PersonaManager.Instance().LocalLeadPersona, true);
                m_hasSelected = true;

                // If it's not the first car select, update the ready status.
                if (LevelFlow.Instance().CurrentState != ELevelFlowState.VehicleSelection)
                {
                    var localLeadEntrant = EntrantSystem.Instance().LocalLeadEntrant;
                    if (localLeadEntrant != null)
                    {
                        var persona = localLeadEntrant.Persona;
                        var daoLobby = persona.GetDAO<DAOLobby>();
                        var daoPlayerCustomisation = persona.GetDAO<DAOPlayerCustomisation>();
                        var daoPlayerUnlocks = persona.GetDAO<DAOPlayerUnlocks>();

                        // This reads the index that SelectVehicles wrote just above, so the
                        // pending change matches the vehicle the player confirmed, with their
                        // customisation and unlocks applied.
                        VehicleProperties vehicleProperties = VehicleLoaderModule.Instance().GetVehicleProperties(daoLobby.VehicleIndex);
                        VehicleChoice vehicleCustomisation = daoPlayerCustomisation.GetVehicleCustomisation(vehicleProperties, daoPlayerUnlocks);
                        localLeadEntrant.Recovery.SetPendingVehicleChange(vehicleCustomisation);
                    }
                    // Close this page right away.
                    SetStage(EStage.Fading);
                }
                else
                {
                    // Show waiting actions.
                    if (LevelLoadingContext.Instance().GameArchetype == EGameArchetype.Battle)
                    {
                        SetActions(c_soloBattleSelectedActionHash);
                    }
                    else
                    {
                        SetActions(c_soloSelectedActionHash);
                    }
                }
            }
        }

        /// <summary>
        /// This is the solo undo. It does nothing unless a choice was confirmed; otherwise it
        /// unlocks the DAO, restores the earlier highlight and shows the unselected prompts again.
        /// </summary>
        [UiActionable]
        public void OnCancel()
        {
            if (!m_useLocalSelection && m_hasSelected)
            {
                m_hasSelected = false;
                SetSelectionLocked(PersonaManager.Instance().LocalLeadPersona, false);
                SetSelected(m_lastSelectable, false);
                m_lastSelectable = null;

                // Show the default actions.
                if (LevelLoadingContext.Instance().GameArchetype == EGameArchetype.Battle)
                {
                    SetActions(c_soloBattleUnselectedActionHash);
                }
                else
                {
                    SetActions(c_soloUnselectedActionHash);
                }
            }
        }

        /// <summary>
        /// Back only closes the page mid-match. During first selection the player must stay until
        /// the stage machine finishes.
        /// </summary>
        [UiActionable]
        public void OnBack()
        {
            if (LevelFlow.Instance().CurrentState != ELevelFlowState.VehicleSelection)
            {
                SetStage(EStage.Fading);
            }
        }

        /// <summary>
        /// Opens the abilities help page if it is not already open. Close shuts it if it is still
        /// up.
        /// </summary>
        [UiActionable]
        public void OnAbilitiesHelp()
        {
            if (!OverlaySystem.Instance().IsPageOpen(OP_AbilitiesHelp.c_pageId))
            {
                OverlaySystem.Instance().Open(OP_AbilitiesHelp.c_pageId);
            }
        }

        /// <summary>
        /// Matches the persona's current VehicleIndex to a button by comparing VehicleProperties
        /// references. It returns null if no button has those properties.
        /// </summary>
        private UiSelectable GetCurrentSelectedFromPersonaVehicleIndex(Persona persona)
        {
            DAOLobby daoLobby = persona.GetDAO<DAOLobby>();
            VehicleProperties vehicleProperties = VehicleLoaderModule.Instance().GetVehicleProperties(daoLobby.VehicleIndex);
            int count = m_vehicleButtons.Length;
            for (int i = 0; i < count; i++)
            {
                if (m_vehicleButtons[i] != null && m_vehicleButtons[i].GetVehicleProperties() == vehicleProperties)
                    return m_vehicleButtons[i];
            }

            return null;
        }

        /// <summary>
        /// Resolves the selectable to one of this page's vehicle buttons and its index in the
        /// vehicle loader. If either lookup fails, nothing is written and triggered stays false, so
        /// the debounce will try again.
        /// </summary>
        private void SelectVehicle(Persona persona, UiSelectable selected, ref bool triggered)
        {
            if (persona != null && selected != null)
            {
                UiButtonVehicle uiButtonVehicle = GetButtonVehicle(selected);
                if (uiButtonVehicle != null)
                {
                    int vehicleIndex = 0;
                    if (VehicleLoaderModule.Instance().GetVehicleIndex(uiButtonVehicle.m_vehicleProperties, out vehicleIndex))
                    {
                        bool allPlayer = false;
                        // If it's not a coop local race, each player picks for themselves.
                        if (!m_useLocalSelection && persona == PersonaManager.Instance().LocalLeadPersona &&
                            LevelLoadingContext.Instance().LobbyType == ELobbyType.Local &&
                            LevelLoadingContext.Instance().CarSelection == ECarSelection.Same)
                        {
                            allPlayer = true;
                        }

                        if (allPlayer)
                        {
                            int count = m_lobby.MemberCount;
                            for (int i = 0; i < count; i++)
                            {
                                Persona localPersona = m_lobby.GetMemberByArrayIndex(i);
                                DAOLobby daoLobby = localPersona.GetDAO<DAOLobby>();
                                daoLobby.VehicleIndex = vehicleIndex;
                            }
                        }
                        else
                        {
                            DAOLobby daoLobby = persona.GetDAO<DAOLobby>();
                            daoLobby.VehicleIndex = vehicleIndex;
                        }

                        triggered = true;
                    }
                }
            }
        }

        /// <summary>
        /// Commits each active player's current highlight. In local free selection, slots whose
        /// highlight is already null pass null and are left unchanged.
        /// </summary>
        private void SelectVehicles()
        {
            if (!m_useLocalSelection)
            {
                SelectVehicle(PersonaManager.Instance().LocalLeadPersona, m_currentSelected, ref m_triggered[0]);
            }
            else
            {
                int count = m_lobby.MemberCount;
                for (int i = 0; i < count; i++)
                {
                    Persona persona = m_lobby.GetMemberByArrayIndex(i);
                    if (persona.IsLocal && !persona.IsNPC)
                    {
                        int lobbyIndex = persona.LobbyIndex;
                        if (lobbyIndex >= 0 && lobbyIndex < 4)
                        {
                            SelectVehicle(persona, m_selectableList[lobbyIndex], ref m_triggered[lobbyIndex]);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Assigns display slots by walking the lobby in array order and giving the next slot to
        /// each local non-NPC member, or to a teammate when teams are enabled. For example, with
        /// six slots and a lobby of local lead, enemy and teammate, the lead gets slot 0, the
        /// teammate slot 1, and the enemy none.
        /// </summary>
        private void LoadVehicles()
        {
            TeamManager.TeamID lobbyTeam = PersonaManager.Instance().LocalLeadPersona.GetDAO<DAOLobby>().TeamChoice;

            // Go through all the players in the lobby.
            int playerIndex = 0;
            PersonaManager personaManager = PersonaManager.Instance();
            GameLobbyGroup gameLobby = personaManager.GameLobby;
            int members = gameLobby.MemberCount;
            for (int i = 0; i < members; i++)
            {
                Persona persona = gameLobby.GetMemberByArrayIndex(i);
                if (playerIndex < m_numPlayers)
                {
                    DAOLobby daoLobby = persona.GetDAO<DAOLobby>();

                    bool isThisPlayer = false;
                    int vehicleIndex = -1;
                    if (persona.IsLocal && !persona.IsNPC)
                    {
                        isThisPlayer = true;
                        if (!m_useLocalSelection)
                        {
                            // Solo mode keys every local persona off slot 0's trigger, because
                            // only the lead's selection is tracked.
                            if (m_triggered[0])
                            {
                                vehicleIndex = daoLobby.VehicleIndex;
                            }
                        }
                        else if (daoLobby.LobbyIndex >= 0 &&
                                 daoLobby.LobbyIndex < 4)
                        {
                            if (m_triggered[daoLobby.LobbyIndex])
                            {
                                vehicleIndex = daoLobby.VehicleIndex;
                            }
                        }
                    }
                    else if (LevelLoadingContext.Instance().TeamsEnabled && daoLobby.TeamChoice == lobbyTeam)
                    {
                        isThisPlayer = true;
                        if (daoLobby.VehicleLockedIndex != -1)
                        {
                            vehicleIndex = daoLobby.VehicleIndex;
                        }
                    }


                    if (isThisPlayer)
                    {
                        if (vehicleIndex != -1)
                        {
                            LoadVehicle(playerIndex, VehicleLoaderModule.Instance().GetVehicleProperties(vehicleIndex), persona);
                        }
                        else
                        {
                            // A slot with no chosen vehicle loses its preview, so changing to an
                            // untriggered state clears the car from the scene.
                            if (m_currentVehicle[playerIndex] != null)
                            {
                                AvatarVehicleModule.Instance().DestroyAvatarVehicle(m_currentVehicle[playerIndex]);
                                m_currentVehicle[playerIndex] = null;
                                m_currentVehicleAnimating[playerIndex] = false;
                            }
                        }

                        // The slot index advances only for members that earn a slot, which keeps
                        // this numbering identical to SetPlayerPills and UpdatePlayerPills.
                        playerIndex++;
                    }
                }
            }
        }


        /// <summary>
        /// Reuses the slot's preview while the vehicle name is unchanged, so a repeated call each
        /// frame costs only a customisation lookup. A different name destroys the old avatar and
        /// creates a new one under the scene's car position for this layout and slot. Nothing
        /// happens while there is no current scene.
        /// </summary>
        private void LoadVehicle(int slotIndex, VehicleProperties properties, Persona persona)
        {
            UiFrontendWorldScene scene = FrontendWorldSceneSystem.Instance().GetCurrentScene();
            if (scene != null)
            {
                var daoCustomisation = persona.GetDAO<DAOPlayerCustomisation>();
                var daoPlayerUnlocks = persona.GetDAO<DAOPlayerUnlocks>();
                VehicleChoice vehicleChoice = daoCustomisation.GetVehicleCustomisation(properties, daoPlayerUnlocks);

                bool load = false;
                if (m_currentVehicle[slotIndex] == null)
                {
                    load = true;
                }
                else if (vehicleChoice.VehicleName != m_currentVehicle[slotIndex].VehicleChoice.VehicleName)
                {
                    AvatarVehicleModule.Instance().DestroyAvatarVehicle(m_currentVehicle[slotIndex]);
                    m_currentVehicle[slotIndex] = null;
                    m_currentVehicleAnimating[slotIndex] = false;
                    load = true;
                }

                if (load)
                {
                    Transform parentTransform = scene.GetCarPosition(m_numObjects, slotIndex).transform;
                    m_currentVehicle[slotIndex] = AvatarVehicleModule.Instance().CreateAvatarVehicle(properties.LocalisationTag, vehicleChoice, parentTransform);
                }
            }
        }

        private void SetSelectionLocked(Persona persona, bool locked)
        {
            DAOLobby daoLobby = persona.GetDAO<DAOLobby>();
            // -1 means unlocked. A lock copies the current VehicleIndex, so it must follow the
            // SelectVehicle that wrote the choice. Marking the DAO desynced and signalling a sync
            // lets other players see the change.
            daoLobby.VehicleLockedIndex = locked ? daoLobby.VehicleIndex : -1;
            daoLobby.MarkAsDesync(DataAccessSystem.DataAccessPropertyFlags.All);
            persona.TriggerSignalSync(DataAccessSystem.DataAccessPropertyFlags.NetworkSignal_VehicleSelection);
        }

        /// <summary>
        /// Places and activates one pill, with its ready and loading markers, per slot. Slots are
        /// assigned in the same lobby walk as LoadVehicles, so pill i sits over preview i. Every
        /// slot past the last one filled is hidden.
        /// </summary>
        private void SetPlayerPills()
        {

            PersonaManager personaManager = PersonaManager.Instance();
            TeamManager.TeamID lobbyTeam = personaManager.LocalLeadPersona.GetDAO<DAOLobby>().TeamChoice;

            int pillPositionsCount = m_pillPositions.Length;

            // Go through all the players in the lobby.
            int playerIndex = 0;
            GameLobbyGroup gameLobby = personaManager.GameLobby;
            int members = gameLobby.MemberCount;
            for (int i = 0; i < members; i++)
            {
                Persona persona = gameLobby.GetMemberByArrayIndex(i);
                if (playerIndex < m_numPlayers)
                {
                    DAOLobby daoLobby = persona.GetDAO<DAOLobby>();
                    if ((persona.IsLocal && !persona.IsNPC) || (LevelLoadingContext.Instance().TeamsEnabled && daoLobby.TeamChoice == lobbyTeam))
                    {
                        // The slot index is also checked against the layout's position count, so a
                        // member beyond the layout's positions still advances the index but gets
                        // no pill.
                        if (playerIndex < 6 && playerIndex < pillPositionsCount)
                        {
                            m_playerPills[playerIndex].transform.position = m_pillPositions[playerIndex].transform.position;
                            m_playerPills[playerIndex]._SetActive(true);
                            m_playerPills[playerIndex].Set(persona, -1);

                            m_playerReady[playerIndex].transform.position = m_readyPositions[playerIndex].transform.position;
                            m_playerLoading[playerIndex].transform.position = m_loadingPositions[playerIndex].transform.position;
                        }

                        playerIndex++;
                    }
                }
            }

            // Turn off the rest of them.
            for (int i = playerIndex; i < 6; i++)
            {
                m_playerPills[i]._SetActive(false);
                if (m_playerReady[i].activeSelf)
                {
                    m_playerReady[i].SetActive(false);
                }

                if (m_playerLoading[i].activeSelf)
                {
                    m_playerLoading[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides all six pills and markers regardless of layout, so nothing from this page stays
        /// visible after Close.
        /// </summary>
        private void UnsetPlayerPills()
        {
            for (int i = 0; i < 6; i++)
            {
                m_playerPills[i]._SetActive(false);
                if (m_playerReady[i].activeSelf)
                {
                    m_playerReady[i].SetActive(false);
                }
                if (m_playerLoading[i].activeSelf)
                {
                    m_playerLoading[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Refreshes each slot's pill every frame. It sets the ready flag that drives the preview
        /// animation and names the vehicle for locked or local players, showing "???" otherwise.
        /// The loading marker stays up until the preview is valid, and the ready marker appears
        /// only during first selection.
        /// </summary>
        private void UpdatePlayerPills()
        {
            int pillPositionsCount = m_pillPositions.Length;

            // Go through all the players in the lobby.
            int playerIndex = 0;
            PersonaManager personaManager = PersonaManager.Instance();
            TeamManager.TeamID lobbyTeam = personaManager.LocalLeadPersona.GetDAO<DAOLobby>().TeamChoice;
            GameLobbyGroup gameLobby = personaManager.GameLobby;
            int members = gameLobby.MemberCount;
            for (int i = 0; i < members; i++)
            {
                Persona persona = gameLobby.GetMemberByArrayIndex(i);
                if (playerIndex < m_numPlayers)
                {
                    DAOLobby daoLobby = persona.GetDAO<DAOLobby>();
                    if ((persona.IsLocal && !persona.IsNPC) || (LevelLoadingContext.Instance().TeamsEnabled && daoLobby.TeamChoice == lobbyTeam))
                    {
                        if (playerIndex < 6 && playerIndex < pillPositionsCount)
                        {
                            // Ready here means locked, even mid-match. UpdatePlayerVehicles uses
                            // it to start the idle animation, while the visible ready marker below
                            // also requires first selection.
                            m_currentVehicleReady[playerIndex] = (daoLobby.VehicleLockedIndex != -1);
                            
                            if (daoLobby.VehicleLockedIndex != -1 || (persona.IsLocal && !persona.IsNPC))
                            {
                                VehicleProperties vehicleProp = VehicleLoaderModule.Instance().GetVehicleProperties(daoLobby.VehicleIndex);
                                m_playerPills[playerIndex].SetVehicleName(Engine.Localisation.GetTranslation(vehicleProp.LocalisationTag));
                            }
                            else
                            {
                                m_playerPills[playerIndex].SetVehicleName("???");
                            }

                            bool isLoading = (m_currentVehicle[playerIndex] == null || !m_currentVehicle[playerIndex].IsValid);
                            if (m_playerLoading[playerIndex].activeSelf != isLoading)
                            {
                                m_playerLoading[playerIndex].SetActive(isLoading);
                            }

                            bool isReady = false;
                            if (daoLobby.VehicleLockedIndex != -1)
                            {
                                isReady = LevelFlow.Instance().CurrentState == ELevelFlowState.VehicleSelection;
                            }
                            
                            if (m_playerReady[playerIndex].activeSelf != isReady)
                            {
                                m_playerReady[playerIndex].SetActive(isReady);
                            }

                            m_playerPills[playerIndex].SetReady(isReady);
                        }

                        playerIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on changes. When a valid preview becomes ready, the idle animation starts
        /// once, plus a greeting emote for local players during first selection. When it stops
        /// being ready, the animation stops. The persona is read from the pill at the same index,
        /// which relies on the shared slot order.
        /// </summary>
        public void UpdatePlayerVehicles()
        {
            for (int i = 0; i < 6; i++)
            {
                if (m_currentVehicle[i] != null && m_currentVehicle[i].IsValid)
                {
                    if (m_currentVehicleReady[i] && !m_currentVehicleAnimating[i])
                    {
                        m_currentVehicle[i].Animations.PlayIdleAnim();
                        if (LevelFlow.Instance().CurrentState == ELevelFlowState.VehicleSelection)
                        {
                            Persona persona = m_playerPills[i].Persona;
                            if (persona != null && !persona.IsNPC && persona.IsLocal)
                            {
                                PlaySelectEmote(m_currentVehicle[i]);
                            }
                        }

                        m_currentVehicleAnimating[i] = true;
                    }
                    else if (!m_currentVehicleReady[i] && m_currentVehicleAnimating[i])
                    {
                        m_currentVehicle[i].Animations.StopIdleAnim();
                        m_currentVehicleAnimating[i] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a selectable back to the vehicle button by reference. Anything that is not one of
        /// this page's buttons gives null, which makes SelectVehicle ignore it.
        /// </summary>
        private UiButtonVehicle GetButtonVehicle(UiSelectable selectable)
        {
            int count = m_vehicleButtons.Length;
            for (int i = 0; i < count; i++)
            {
                if (m_vehicleButtons[i] == selectable)
                {
                    return m_vehicleButtons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the greeting emote's sound description for this vehicle and restarts the shared
        /// event only if the description differs from the one it holds. A second request with the
        /// same description leaves the current sound playing.
        /// </summary>
        public void PlaySelectEmote(GDObject vehicleObject)
        {
            if(vehicleObject != null && vehicleObject.IsValid)
            {
                SoundEventDescription desc = GDEmoteInstance.ComputeSoundDescription(EmoteBespokeBehaviour.Reference, "comms_hello", null, vehicleObject, true, 0, string.Empty);
                if(!desc.Equals(m_emoteSoundEvent.Description))
                {
                    m_emoteSoundEvent.Stop(true);
                    m_emoteSoundEvent.Description = desc;
                    m_emoteSoundEvent.Play();
                }
            }
        }
    }
}
