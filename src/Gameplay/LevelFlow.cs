using System;
using Engine;
using Engine.Common;
using Engine.Graphics;
using UnityEngine;

namespace Gameplay
{
  /// <summary>
  /// Stores and manages the possible game state flows within a game level.
  /// </summary>
  public abstract class LevelFlow
  {
    #region Notifications

    public enum EUiNotification
    {
      OvertimeActivated,

      Last
    }

    #endregion

    #region Public Delegates
    public delegate void OnStateChangedDelegate(ELevelFlowState previousState, ELevelFlowState newState);
    #endregion

    #region Public Events
    public event OnStateChangedDelegate OnStateChanged
    {
      add
      {
        m_onStateChangedDelegate += value;
      }
      remove
      {
        m_onStateChangedDelegate -= value;
      }
    }

    public event OnStateChangedDelegate OnStateCancelled
    {
      add
      {
          m_onStateCancelledDelegate += value;
      }
      remove
      {
          m_onStateCancelledDelegate -= value;
      }
    }

    public delegate void OnEntrantFinishedDelegate(GameDesign.GDEntrantObject entrant);

    public event OnEntrantFinishedDelegate OnEntrantFinished
    {
      add
      {
        m_onEntrantFinishedDelegate += value;
      }
      remove
      {
        m_onEntrantFinishedDelegate -= value;
      }
    }
    #endregion

    /// <summary>
    /// Each new instance replaces the static singleton, so only the most recently built flow is
    /// returned by Instance().
    /// </summary>
    public LevelFlow(LevelFlowSystem system)
    {
      s_instance = this;
      m_system = system;
      m_reader = new NetworkUtils.Reader();
      m_writer = new NetworkUtils.Writer();
    }

    public static LevelFlow Instance()
    {
      return s_instance;
    }

    /// <summary>
    /// Removes the camera handler before destroying the cameras, so a later state change cannot
    /// reach camera logic that has already been destroyed.
    /// </summary>
    public virtual void OnDestroy()
    {
      OnStateChanged -= new OnStateChangedDelegate(UpdateCameraForStateChange);
      DestroyCameras(); // The cameras and all of their logics will be destroyed immediately here and can't be used afterwards.
      s_instance = null;
    }

    private StateEntry[] m_stateEntries;

    private OnStateChangedDelegate m_onStateChangedDelegate;
    private OnStateChangedDelegate m_onStateCancelledDelegate;
    private OnEntrantFinishedDelegate m_onEntrantFinishedDelegate;

    #region State Flow

    /// <summary>Whether we are the host or not</summary>
    public bool IsHost
    {
      get { return m_system.IsHost; }
    }

    /// <summary>The current state of the level flow</summary>
    public ELevelFlowState CurrentState
    {
      get { return m_currentState; }
    }

    /// <summary>
    /// How long the current state has been running so far
    /// </summary>
    public double CurrentStateTime
    {
      get
      {
        // Reads a start time that is set on entry, so it is only meaningful after Start has
        // entered a state.
        return Engine.GameTime.Time - m_stateEntries[(int)m_currentState].StateStartTime;
      }
    }

    /// <summary>The new state requested</summary>
    public ELevelFlowState RequestedState
    {
      get { return m_requestedNewState; }
    }

    public virtual bool OvertimeActive {
      get{
        return m_overtimeActivated;
      }
    }

    public LevelFlowSystem System
    {
        get { return m_system; }
    }

    public PostProcessLogic PostProcessLogicTemplate
    {
        get { return m_cameraPostProcessLogicTemplate; }
    }

    public LevelFlowState GetState(ELevelFlowState stateId)
    {
      return m_stateEntries[(int)stateId].State;
    }

    /// <summary>
    /// Get the time that a state has been active for.
    /// For states that are not active, returns the duration of their last run.
    /// </summary>
    public double GetStateTime(ELevelFlowState stateId)
    {
      // While a state is active, its end time is 0, so the live clock has to be used instead of
      // the stored end time.
      if (m_currentState == stateId)
      {
        return Engine.GameTime.Time - m_stateEntries[(int)stateId].StateStartTime;
      }
      else
      {
        return m_stateEntries[(int)stateId].StateEndTime - m_stateEntries[(int)stateId].StateStartTime;
      }
    }

    /// <summary>
    /// Gets the team score
    /// </summary>
    public virtual int GetTeamScore(TeamManager.TeamID teamID)
    {
        return 0;
    }

    /// <summary>
    /// Gets, in a team-based context, the ranking of the specified entrant.
    /// </summary>
    public virtual int GetEntrantRank(GameDesign.GDEntrantObject entrant)
    {
        return 0;
    }

    /// <summary>
    /// Gets, in a team-based context, the ranking points gained or lost by the specified entrant.
    /// </summary>
    public virtual int GetEntrantPoints(GameDesign.GDEntrantObject entrant)
    {
        return 0;
    }

    /// <summary>
    /// Get the custom weapon for this game mode
    /// </summary>
    public virtual GameDesign.GDWeaponEntry GetCustomWeapon()
    {
        return m_gameModeProperties.CustomWeapon;
    }

    /// <summary>
    /// Get the custom weapon properties for this game mode
    /// </summary>
    public virtual UI.UiWeapon GetCustomWeaponProperties()
    {
      return m_gameModeProperties.CustomWeaponProperties;
    }

    protected abstract void RegisterLevelFlowStates();

    /// <summary>
    /// Helper function for "RegisterLevelFlowStates", intended to centralize state creation.
    /// </summary>
    protected void RegisterState(ELevelFlowState stateId, LevelFlowState state)
    {
      m_stateEntries[(int)stateId].State = state;
    }

    public virtual GameDesign.PlayerFlow CreatePlayerFlow(GameDesign.GDPlayerFlowComponent component)
    {
      return new GameDesign.PlayerFlowDefault(component);
    }

    /// <summary>
    /// Initialises the state flow to its starting state
    /// </summary>
    public virtual void Initialise()
    {
      m_gameModeProperties = GameModeSpecificProperties.GetCurrentGameModeProperties();
      m_overtimeActivated = false;
      
      // The array is sized to the enum count, so each ELevelFlowState value is used directly as an
      // index.
      int stateCount = EnumUtils.Count<ELevelFlowState>();
      m_stateEntries = new StateEntry[stateCount];

      RegisterLevelFlowStates();
      InitialiseCameras();

      // Register our camera manipulation function
      OnStateChanged += new OnStateChangedDelegate(UpdateCameraForStateChange);
    }

    /// <summary>
    /// Starts the game flow on its initial state.
    /// </summary>
    public virtual void Start()
    {
      m_overtimeActivated = false;
      DoStateChangeInternal(ELevelFlowState.Init, null);
    }

    /// <summary>
    /// Restart the game flow, as if the game was starting again.
    /// </summary>
    public virtual void Restart()
    {
      m_overtimeActivated = false;
      DoStateCancelInternal(ELevelFlowState.Init, null);

      // Reset all state times except for Init
      for (int i = 1, iterEnd = m_stateEntries.Length; i < iterEnd; ++i)
      {
        m_stateEntries[i].StateStartTime = 0;
        m_stateEntries[i].StateEndTime = 0;
      }
    }

    public virtual void RequestFinish()
    {
      if (m_currentState == ELevelFlowState.Playing)
      {
        LevelFlowState state = m_stateEntries[(int)m_currentState].State;
        if (state != null)
        {
          state.OnRequestFinish();
        }

        // The state's own OnRequestFinish may already have queued a change, so Finishing is only
        // requested if nothing is pending.
        if (m_requestedNewState == ELevelFlowState.Invalid)
        {
          RequestStateChange(ELevelFlowState.Finishing);
        }
      }
    }

    public virtual void Update()
    {
      // The current state is updated first, so a transition it requests during this update is
      // applied in the same frame.
      LevelFlowState state = m_stateEntries[(int)m_currentState].State;
      if(state != null)
      {
        state.OnUpdate();
      }

      // Perform queued state transition, if any.
      if (m_requestedNewState != ELevelFlowState.Invalid)
      {
        if (m_requestedNewStateData != null)
        {
          // Locally requested data is replayed through the shared reader, so OnEnter receives the
          // same kind of input it would get from a network message.
          m_reader.ReplaceDataWithWriter(m_requestedNewStateData);
          DoStateChangeInternal(m_requestedNewState, m_reader);
        }
        else
        {
          DoStateChangeInternal(m_requestedNewState, null);
        }
        m_requestedNewState = ELevelFlowState.Invalid;
        m_requestedNewStateData = null;
      }

      // Runs after any transition, so the camera follows the state that was just entered.
      UpdateCameraForState(m_currentState);
    }

    /// <summary>
    /// Returns the one shared writer after clearing it. Data from an earlier, still pending request
    /// is overwritten if this is called again.
    /// </summary>
    public NetworkUtils.Writer StartStateChangeData()
    {
      m_writer.Clear();
      return m_writer;
    }

    public void RequestStateChange(ELevelFlowState newState, NetworkUtils.Writer stateChangeData = null)
    {
      // State transitions can only happen from within the Update function, and we can only queue one state transition per frame.
      if (m_requestedNewState == ELevelFlowState.Invalid && m_requestedNewState != m_currentState)
      {
        LevelFlowState currentLevelState = m_stateEntries[(int)m_currentState].State;

        bool isHostControlled = currentLevelState == null || currentLevelState.IsTransitionControlledByHost();
        bool isHost = m_system.IsHost;

        // A client can only apply transitions that its current state does not leave to the host. A
        // null state counts as host controlled.
        if (isHost || !isHostControlled)
        {
          // Apply new state locally
          m_requestedNewState = newState;
          m_requestedNewStateData = stateChangeData;

          // Only host-controlled changes are broadcast. Changes a client makes itself stay local.
          if (m_system.IsNetworkActive && isHost && isHostControlled)
          {
            NetworkUtils.Writer writer = m_system.StartLevelFlowStateChangeMessage(newState);
            if (m_requestedNewStateData != null)
            {
              writer.Write(m_requestedNewStateData);
            }

            m_system.SendLevelFlowStateChange(writer);
          }
        }
      }
    }

    public void NotifyEntrantFinished( GameDesign.GDEntrantObject entrant )
    {
      if (m_onEntrantFinishedDelegate != null)
      {
        m_onEntrantFinishedDelegate(entrant);
      }

      GameDesign.GDEventSystem.Instance().RegisterLevelFlowNotification(GameDesign.EventId.ESourceTrigger.LevelFlow_EntrantFinished, 0, entrant);

      // Result audio only plays for the local lead entrant, and only when there is at most one
      // local persona.
      if (entrant == EntrantSystem.Instance().LocalLeadEntrant && Player.PersonaManager.Instance().LocalPersonaCount <= 1)
      {
        Engine.Audio.AudioSystem.Instance().m_flowManager.OnEventResults();
      }
    }

    public virtual void OnCustomEventTriggered(GameDesign.GDActionCustomEvent.ECustomEvent type, ref GameDesign.GDContext context)
    {
      LevelFlowState state = m_stateEntries[(int)m_currentState].State;
      if (state != null)
      {
        state.OnCustomEventTriggered(type, ref context);
      }
    }

    public virtual void ActivateOvertime()
    {
      // On a client this does nothing. Overtime arrives there through OnNotifyActivateOvertime.
      if(IsHost)
      {
        ActivateOvertimeInternal();

        if(m_system.IsNetworkActive)
        {
          m_system.SendLevelFlowOvertimeActivate();
        }
      }
    }
    #endregion

    #region Network

    public virtual void OnReceiveRosterUpdate(NetworkUtils.Reader reader)
    {
    }

    public void OnReceiveLevelFlowStateChange(ELevelFlowState newState, NetworkUtils.Reader stateChangeData)
    {
      DoStateChangeInternal(newState, stateChangeData);
    }

    public void OnNotifyActivateOvertime( )
    {
      ActivateOvertimeInternal();
    }
    #endregion

    public virtual EStartSequenceLights GetCountdownState()
    {
      EStartSequenceLights startLights = EStartSequenceLights.Go;
      //If we're in the intro or have not yet gained control of the local persona, then there are no lights to show.
      if (m_currentState < ELevelFlowState.Starting ||
          m_currentState == ELevelFlowState.Invalid)
      {
        startLights = EStartSequenceLights.Hidden;
      }

      Gameplay.LevelFlowState currentState = GetState(m_currentState);
      // A state that provides its own countdown overrides the default lights, including Hidden.
      if(currentState is Gameplay.CountdownService.ILevelFlowStateCountdownService)
      {
        Gameplay.CountdownService.ILevelFlowStateCountdownService currentCountdownService = currentState as Gameplay.CountdownService.ILevelFlowStateCountdownService;
        startLights = currentCountdownService.GetCountdownState();
      }
      return startLights;
    }

    #region CameraLogics

    protected virtual void InitialiseCameras()
    {
      CameraManager cameraManager = CameraManager.Instance();

      m_introCameraLogic = cameraManager.CreateCameraLogic<CameraLogicOrbitalIntro>();

      //SmoothDamp style transition
      m_smoothTransition = new SmootherCameraTransition("IntroCamTransition");

      InitialisePostProcessCameraTemplate();
    }

    protected virtual void InitialisePostProcessCameraTemplate()
    {
      CameraManager cameraManager = CameraManager.Instance();
      string currentLevelName = LevelManager.Instance().GetCurrentLevel().name;
      for (int cameraIndex = 0; cameraIndex < cameraManager.GetCameraCount(); ++cameraIndex)
      {
        IRenderCamera camera = cameraManager.GetCamera(cameraIndex);
        if (camera.GetName().StartsWith(currentLevelName) && camera.GetName().EndsWith("Art_Game_Camera") && camera is SceneCamera)
        {
          //We search explicitly for a scene camera and use that as our template, any existing additional cameras could be skybox, shadow or other non game scene cameras.
          SceneCamera sceneCamera = camera as SceneCamera;
          if (sceneCamera != null && sceneCamera.AttachedPostProcessLogic != null && sceneCamera.AttachedPostProcessLogic.PostProcessSettings != null)
          {
            m_cameraPostProcessLogicTemplate = sceneCamera.AttachedPostProcessLogic;
          }
          // Stops at the first matching scene camera even when it has no post-process settings, so
          // the template may stay null.
          break;
        }
      }
    }

    protected virtual void DestroyCameras()
    {
      CameraManager cameraManager = CameraManager.Instance();
      cameraManager.DestroyCameraLogic(m_introCameraLogic);
      if(m_cameraPostProcessLogicTemplate != null)
      {
        cameraManager.DestroyPostProcessLogic(m_cameraPostProcessLogicTemplate);
      }
      m_introCameraLogic = null;
      m_smoothTransition = null;
      m_cameraPostProcessLogicTemplate = null;
    }

    protected virtual void UpdateCameraForStateChange(ELevelFlowState previousState, ELevelFlowState newState)
    {
      switch (newState)
      {
        case ELevelFlowState.Intro:
          CameraManager cameraManager = CameraManager.Instance();

          //Initial 0 length cut to the intro camlogic.
          cameraManager.SetCameraLogic(CameraID.GameCamera0, m_introCameraLogic, null, 0);
          //Top off with post processing to initialise the intro.
          PostProcessLogic localLeadPostProcessLogic = SelectLocalLeadPostProcessLogic();
          if (localLeadPostProcessLogic != null)
          {
            cameraManager.SetPostProcessLogic(CameraID.GameCamera0, localLeadPostProcessLogic);
          }
          // Only an intro camera logic has a sequence to start. Other logic types are set as the
          // camera without starting one.
          if (m_introCameraLogic is CameraLogicIntro)
          {
            CameraLogicIntro introCameraLogic = m_introCameraLogic as CameraLogicIntro;
            introCameraLogic.StartIntroSequence();
          }

          break;
        case ELevelFlowState.Playing:

          CameraLogic playingCameraLogic = SelectMainPlayingCamera();
          // Playing and Outro blend to the lead entrant's camera over 1.5 s.
          CameraManager.Instance().SetCameraLogic(CameraID.GameCamera0, playingCameraLogic, m_smoothTransition, 1.5f);

          break;

        case ELevelFlowState.Outro:
          CameraLogic outroCameraLogic = SelectMainPlayingCamera();
          CameraManager.Instance().SetCameraLogic(CameraID.GameCamera0, outroCameraLogic, m_smoothTransition, 1.5f);

          break;
        default:
          break;
      }
    }

    protected virtual void UpdateCameraForState(ELevelFlowState state)
    {
      switch (state)
      {
        case ELevelFlowState.Intro:
          LevelFlowStateCommonIntro introState = GetState(ELevelFlowState.Intro) as LevelFlowStateCommonIntro;
          if (introState != null)
          {
            IntroSequencePropertiesEntry sequenceEntry = introState.IntroSequenceEntry;
            float elapsedIntroTime = (float)introState.ElapsedTime;
            EStartSequenceIntroCamera cameraType = sequenceEntry.IntroCameraTimes.GetStateAtTime(elapsedIntroTime);
            //If we are in the intro and have reached the point of restoring the main game camera, set the game logic from the player flow.
            if (cameraType == EStartSequenceIntroCamera.GameCamera)
            {
              CameraManager cameraManager = CameraManager.Instance();
              // Hands over only while the intro camera is still active, so the switch happens once
              // and does not override a camera set elsewhere.
              if (cameraManager.GetCurrentCameraLogic(CameraID.GameCamera0) == m_introCameraLogic)
              {
                CameraLogic playingCameraLogic = SelectMainPlayingCamera();
                cameraManager.SetCameraLogic(CameraID.GameCamera0, playingCameraLogic, m_smoothTransition, sequenceEntry.IntroCameraTimes.TransitionDuration, false);
              }
            }
          }
          break;
        default:
          break;
      }
    }

    protected virtual CameraLogic SelectMainPlayingCamera()
    {
      return EntrantSystem.Instance().LocalLeadEntrant.PlayerFlow.PlayerCameraLogic;
    }

    protected virtual PostProcessLogic SelectLocalLeadPostProcessLogic()
    {
      return EntrantSystem.Instance().LocalLeadEntrant.PlayerFlow.PlayerPostProcessLogic;
    }

    #endregion CameraLogics

    private void DoStateChangeInternal(ELevelFlowState requestedState, NetworkUtils.Reader stateChangeData)
    {
      // OnLeave runs before the timestamps change.
      LevelFlowState previousLevelFlowState = m_stateEntries[(int)m_currentState].State;
      LevelFlowState newLevelFlowState = m_stateEntries[(int)requestedState].State;

      double changeTime = Engine.GameTime.Time;

      if (previousLevelFlowState != null)
      {
        previousLevelFlowState.OnLeave();
      }

      //We are leaving the current state at this time
      m_stateEntries[(int)m_currentState].StateEndTime = changeTime;

      ELevelFlowState prevState = m_currentState;
      m_currentState = requestedState;

      //We entered our (current) state at this time.
      m_stateEntries[(int)requestedState].StateStartTime = changeTime;
      //But we are not leaving it yet.
      m_stateEntries[(int)requestedState].StateEndTime = 0;

      if (newLevelFlowState != null)
      {
        // OnEnter runs after m_currentState is updated, so the new state sees itself as current.
        newLevelFlowState.OnEnter(stateChangeData);
      }

      if (m_onStateChangedDelegate != null)
      {
        m_onStateChangedDelegate(prevState, requestedState);
      }

      // Only real state changes reach the lobby. The cancel path below skips this step.
      Player.PersonaManager.Instance().GameLobby.OnLevelFlowStateChanged(prevState, requestedState);
    }

    private void DoStateCancelInternal(ELevelFlowState requestedState, NetworkUtils.Reader stateChangeData)
    {
      LevelFlowState previousLevelFlowState = m_stateEntries[(int)m_currentState].State;
      LevelFlowState newLevelFlowState = m_stateEntries[(int)requestedState].State;

      double changeTime = Engine.GameTime.Time;

      if (previousLevelFlowState != null)
      {
        previousLevelFlowState.OnCancelled();
      }

      //We are leaving the current state at this time
      m_stateEntries[(int)m_currentState].StateEndTime = changeTime;

      ELevelFlowState prevState = m_currentState;
      m_currentState = requestedState;

      //We entered our (current) state at this time.
      m_stateEntries[(int)requestedState].StateStartTime = changeTime;
      //But we are not leaving it yet.
      m_stateEntries[(int)requestedState].StateEndTime = 0;

      if (newLevelFlowState != null)
      {
        newLevelFlowState.OnEnter(stateChangeData);
      }

      if (m_onStateCancelledDelegate != null)
      {
        m_onStateCancelledDelegate(prevState, requestedState);
      }
    }

    /// <summary>
    /// Runs on the host and on every client. The actions below are skipped in Elimination.
    /// </summary>
    protected virtual void ActivateOvertimeInternal()
    {
        m_overtimeActivated = true;
        GameDesign.GDEventSystem.Instance().RegisterGameModeNotification(GameDesign.EventId.ESourceTrigger.GameMode_Overtime);
        GameDesign.GDEventSystem.Instance().RegisterLevelFlowNotification(GameDesign.EventId.ESourceTrigger.LevelFlow_Overtime);

        // Trigger OvertimeTriggeredAction and  TimerStartedAction when the overtime is activated in other game mode than elimination
        if ((LevelLoadingContext.Instance().GameMode != EGameMode.Elimination) && m_gameModeProperties != null )
        {
          GameDesign.GDContext context;
          context = new GameDesign.GDContext();
          if (m_gameModeProperties.OvertimeTriggeredActions!= null)
          {
            m_gameModeProperties.OvertimeTriggeredActions.Execute(ref context);
          }
          if (m_gameModeProperties.TimerStartedActions != null)
          {
            m_gameModeProperties.TimerStartedActions.Execute(ref context);
          }
        }
    }
   
    private struct StateEntry
    {
      public LevelFlowState State;
      public double StateStartTime;
      public double StateEndTime;
    };

    //singleton access
    private static LevelFlow s_instance;

    private LevelFlowSystem m_system;
    protected CameraLogic m_introCameraLogic;
    protected CameraTransition m_smoothTransition;
    protected PostProcessLogic m_cameraPostProcessLogicTemplate;

    protected GameModeProperties m_gameModeProperties;
    protected bool m_overtimeActivated;

    private ELevelFlowState m_currentState = ELevelFlowState.Invalid;
    private ELevelFlowState m_requestedNewState = ELevelFlowState.Invalid;

    private NetworkUtils.Writer m_requestedNewStateData;
    private NetworkUtils.Reader m_reader;
    private NetworkUtils.Writer m_writer;
  }
}
