/*
 * Watches the local lead entrant's input during Quick, Ranked and Event lobbies and removes the
 * player after too long without any. Each Update first checks whether the app was constrained, or
 * went without updates, for longer than the kick time plus a margin. It then runs either the
 * round-based elimination check or the timer-based standard check. Both checks share
 * m_elapsedTime, m_warned and m_kicked: a warning popup with a countdown comes first, then a kick
 * popup and a quit request. Once m_kicked is set, Update does nothing more.
 */
using System;
using System.Collections.Generic;
using GameDesign;
using UI;
using UnityEngine;

namespace Gameplay
{
  public class InactivityChecker : GameSubsystem
  {
    public InactivityChecker(){
    }

    /// <summary>
    /// Times are seconds on Engine.GameTime local clocks; zero in m_since or m_lastValidCheck means
    /// nothing has been recorded yet.
    /// </summary>
    public struct ConstrainedDescription
    {
      public bool m_constrained;
      public double m_since;
      public double m_until;
      public double m_lastValidCheck;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public bool Kicked
    {
      get { return m_kicked; }
    }

    public override void Initialise()
    {
      GameplaySettingsProperties gameplaySettings = Engine.GameAssetSystem.GetAsset<GameplaySettingsProperties>();
      m_elapsedTime = 0.0f;
      m_warningTreashold = gameplaySettings.InactivityWarningTime;
      m_kickThreashold = gameplaySettings.InactivityKickTime;
      m_constrainedDescription.m_constrained = false;
      m_constrainedDescription.m_since = 0;
      m_constrainedDescription.m_until = 0;
      m_constrainedDescription.m_lastValidCheck = 0;
      m_warned = false;
      m_kicked = false;

      LevelLoadingContext loading = LevelLoadingContext.Instance();
      m_cachedGameMode = loading.GameMode;
      m_cachedPopupSystem = Engine.UI.PopupSystem.Instance();
      ELobbyType lobbyType = loading.LobbyType;
      // For any other lobby type, m_isValidLobbyType stays false and Update skips all inactivity
      // work.
      m_isValidLobbyType = lobbyType == ELobbyType.Quick || lobbyType == ELobbyType.Ranked || lobbyType == ELobbyType.Event;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
      if (!m_kicked && m_isValidLobbyType)
      {
        ProcessConstrainedInactivity();

        EntrantSystem entrantSystem = EntrantSystem.Instance();
        // With no entrant system or no lead entrant, only the constrained check runs this frame.
        GDEntrantObject localLeadEntrant = ((entrantSystem != null) ? (entrantSystem.GetLeadEntrant()) : (null));
        if (localLeadEntrant != null)
        {
          if (m_cachedGameMode == EGameMode.Elimination)
          {
            ProcessInactivityElimination(localLeadEntrant);
          }
          else
          {
            ProcessInactivityStandard(localLeadEntrant);
          }
        }
      }
    }

    public override GDUpdateType GetRequiredUpdates()
    {
      return GDUpdateType.Update;
    }

    /// <summary>
    /// Repeated true calls keep the first m_since, so a constraint is measured from its start; on
    /// release m_since is kept and m_until closes the stretch, so its full length can still be
    /// judged.
    /// </summary>
    private void OnPlmStatusChanged(bool isConstrained)
    {
      if (isConstrained)
      {
        if(!m_constrainedDescription.m_constrained)
        {
          m_constrainedDescription.m_constrained = true;
          m_constrainedDescription.m_since = Engine.GameTime.LocalTimeUncached;
          m_constrainedDescription.m_until = 0;
        }
      }
      else
      {
        m_constrainedDescription.m_constrained = false;
        m_constrainedDescription.m_until = Engine.GameTime.LocalTimeUncached;
      }
    }

    private bool HasBeenConstrainedForTooLong()
    {
      bool veryMuchConstrained = false;
      // The limit is the kick time plus a 5 second margin, so a kick time of 60 gives 65.
      float tresholdWithMargin = m_kickThreashold + 5.0f;
      if (m_constrainedDescription.m_since != 0)
      {
        // A constraint still in progress is measured up to now, and a finished one up to its
        // release.
        double currentTime = m_constrainedDescription.m_constrained ? Engine.GameTime.LocalTime : m_constrainedDescription.m_until;
        double delta = currentTime - m_constrainedDescription.m_since;
        veryMuchConstrained |= delta > tresholdWithMargin;
      }
      // Also catches a long gap between calls: last check at 100 and now 170 gives 70, over 65, so
      // this returns true.
      if (m_constrainedDescription.m_lastValidCheck != 0)
      {
        double deltaReallyLocal = Engine.GameTime.LocalTime - m_constrainedDescription.m_lastValidCheck;
        veryMuchConstrained |= deltaReallyLocal > tresholdWithMargin;
      }
      // Stamped on every call, so the gap check only measures the time since the previous call.
      m_constrainedDescription.m_lastValidCheck = Engine.GameTime.LocalTime;
      return veryMuchConstrained;
    }

    public void ProcessConstrainedInactivity()
    {
      if (m_isValidLobbyType)
      {
        if(HasBeenConstrainedForTooLong())
        {
          TriggerKick();
          // Only this path also moves the game state flow to SilentCheck.
          Engine.GameStateManager.Instance().FlowId = UiServer.EFlow.SilentCheck;
        }
      }
    }

    private void ProcessInactivityStandard( GDEntrantObject leadEntrant )
    {
      // The timer only advances while both the level and the lead entrant's player flow are
      // Playing; otherwise it is frozen, not reset.
      bool updateInactivity = (LevelFlow.Instance().CurrentState == ELevelFlowState.Playing) 
                              && (leadEntrant.PlayerFlow.CurrentState == EPlayerFlowState.Playing)
                              && (!m_kicked);
      if(updateInactivity)
      {
        m_elapsedTime += Time.deltaTime;
        if(CheckForInputThisFrame(leadEntrant))
        {
          if(m_warned)
          {
            ShutdownWarningPopup();
          }
          m_elapsedTime = 0.0f;
          m_warned = false;
          m_kicked = false;
        }

        if(!m_kicked)
        {
          // The kick check comes first, so a frame past both thresholds kicks without a warning.
          // With warning 30 and kick 60, the popup opens after 30 idle seconds and the kick
          // follows at 60.
          if(m_elapsedTime > m_kickThreashold)
          {
            TriggerKick();
          }
          else if(!m_warned && (m_elapsedTime > m_warningTreashold))
          {
            TriggerWarning();
          }
        }
      }
    }

    private void ProcessInactivityElimination(GDEntrantObject leadEntrant)
    {
      LevelFlow levelFlow = LevelFlow.Instance();
      ELevelFlowState currentLevelState = levelFlow.CurrentState;
      // Relies on enum order: every state at or after Starting counts.
      if (currentLevelState >= ELevelFlowState.Starting
        && !m_kicked)
      {
        // Once warned, the timer runs as in the standard check: input resets it and records the
        // round, otherwise the kick comes at the kick threshold.
        if (m_warned)
        {
          m_elapsedTime += Time.deltaTime;
          if (CheckForInputThisFrame(leadEntrant))
          {
            LevelFlowElimination levelFlowElimination = levelFlow as LevelFlowElimination;
            if (levelFlowElimination != null)
            {
              m_lastRoundWithActivity = levelFlowElimination.CurrentRoundNumber;
            }

            ShutdownWarningPopup();
            m_elapsedTime = 0.0f;
            m_warned = false;
            m_kicked = false;
          }
          else if (m_elapsedTime >= m_kickThreashold)
          {
            TriggerKick();
          }
        }
        else
        {
          LevelFlowElimination levelFlowElimination = levelFlow as LevelFlowElimination;
          if (levelFlowElimination != null)
          {
            int currentRound = levelFlowElimination.CurrentRoundNumber;

            // Input is only looked for until it has been seen once in the current round.
            if (m_lastRoundWithActivity != currentRound && CheckForInputThisFrame(leadEntrant))
            {
              m_lastRoundWithActivity = currentRound;
            }

            // Last active round 3 and current round 5 give 2, which warns if the lead entrant is
            // not Playing. The timer then starts at the warning threshold, so warning 30 and kick
            // 60 leave 30 seconds to respond.
            if((currentRound - m_lastRoundWithActivity) >= c_maxEliminationRoundsWithoutActivity && leadEntrant.PlayerFlow.CurrentState != EPlayerFlowState.Playing)
            {
              TriggerWarning();
              m_elapsedTime = m_warningTreashold;
            }
          }
        }
      }
    }

    private void TriggerWarning()
    {
      Engine.UI.PopupTrigger warningTrigger = m_cachedPopupSystem.InactivityWarningTrigger;
      // An open or queued popup is not duplicated, but m_warned is set either way.
      if(!m_cachedPopupSystem.IsPopupOpenOrQueued(warningTrigger))
      {
        Engine.UI.PopupData warningTriggerData = new Engine.UI.PopupData(warningTrigger);
        warningTriggerData.ContentsCallback = UpdateCB;
        Engine.UI.PopupSystem.Trigger(warningTriggerData);
      }
      
      m_warned = true;
    }

    private void ShutdownWarningPopup()
    {
      Engine.UI.PopupTrigger warningTrigger = m_cachedPopupSystem.InactivityWarningTrigger;
      if (m_cachedPopupSystem.IsPopupOpenOrQueued(warningTrigger))
      {
        m_cachedPopupSystem.Remove(warningTrigger);
      }

      m_warned = false;
    }

    private void TriggerKick()
    {
      // Closes any warning, shows the kick popup once, and then requests a quit; setting m_kicked
      // stops all further checks.
      if(m_warned)
      {
        ShutdownWarningPopup();
      }

      Engine.UI.PopupTrigger kickedTrigger = m_cachedPopupSystem.InactivityKickedTrigger;
      if(!m_cachedPopupSystem.IsPopupOpenOrQueued(kickedTrigger))
      {
        Engine.UI.PopupData kickedTriggerData = new Engine.UI.PopupData(kickedTrigger);
        kickedTriggerData.Flags = Engine.UI.PopupData.EFlags.None;
        Engine.UI.PopupSystem.Trigger(kickedTriggerData);
      }

      KickPlayer();
      m_kicked = true;
    }

    private void KickPlayer()
    {
      Engine.GameStateManager.Instance().TriggerFromGame(Engine.GameStateManager.Error.Quit);
    }

    private bool CheckForInputThisFrame(GDEntrantObject leadEntrant)
    {
      // True as soon as one non-null, connected provider was activated this frame; an empty list
      // gives false.
      bool anyInput = false;

      List<Engine.InputProvider> localInputProviders = leadEntrant.Persona.InputCollector.GetInputProviders();
      for(int i = 0, iSz = localInputProviders.Count; i < iSz; ++i)
      {
        Engine.InputProvider inputProvider = localInputProviders[i];
        if(inputProvider != null && inputProvider.IsConnected() && inputProvider.ActivatedThisFrame())
        {
          anyInput = true;
          break;
        }
      }

      return anyInput;
    }

    private void UpdateCB(Engine.UI.UiText title, Engine.UI.UiText body, bool transitioningOff)
    {
      string translation = Engine.Localisation.GetTranslation(body.rawText);
      if (!transitioningOff) {
          // Fills [0] with the whole seconds left, truncated: kick 60 and elapsed 42.7 show 17.
          body.SetTranslation(translation.Replace("[0]", ((int)(m_kickThreashold - m_elapsedTime)).ToString()), true);
      }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    const int c_maxEliminationRoundsWithoutActivity = 2;

    private float m_elapsedTime;
    private float m_warningTreashold;
    private float m_kickThreashold;
    private bool m_warned;
    private bool m_kicked;
    private ConstrainedDescription m_constrainedDescription = new ConstrainedDescription();
    private bool m_isValidLobbyType;

    private Engine.UI.PopupSystem m_cachedPopupSystem;

    private EGameMode m_cachedGameMode = EGameMode.Debug;
    /// <summary>
    /// Initialise does not reset this, so it starts at 0 and round numbers are compared against 0
    /// until input is first seen in a round.
    /// </summary>
    private int m_lastRoundWithActivity;
  }
}
