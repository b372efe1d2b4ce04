/*
 * Drives the multiplayer play menu, which offers quick play, ranked play, a special event and
 * skirmish. On open it refreshes all four buttons and picks which one gets focus. Each frame it
 * rechecks whether an event or season is active, and moves focus to skirmish when the focused
 * option stops being available. Connection and session handlers are subscribed in Open and removed
 * in Close, and both refresh every button. Online choices go through TriggerOnlinePlay to a method
 * that starts matchmaking and stores the pressed button in m_lastSelected, so focus can be
 * restored when the player returns.
 */
using System;
using UnityEngine;

using Engine;
using Engine.Audio;
using Engine.UI;
using Engine.UiCommon;

using Gameplay;
using Player;

namespace UI
{
	public class MP_Play : MenuPage
	{
		// Pages ===================
		public static readonly int c_pageId = HashUtils.HashString("MP_Play");
		public override int GetPageId()
		{
			return c_pageId;
		}

		[ShowInUiEditor]
		public PopupTrigger m_popupTriggerTutorial;
		[ShowInUiEditor]
		public UiButtonEvent m_buttonSpecialEvent;
		[ShowInUiEditor]
		public UiButtonEvent m_buttonQuickPlay;
		[ShowInUiEditor]
		public UiButtonEvent m_buttonRankedPlay;
		[ShowInUiEditor]
		public UiButtonEvent m_buttonSkirmish;

		/// <summary>
		/// Value of IsEventActive at the last check; GameUpdate compares the live value with it to
		/// detect a change and refresh the event button.
		/// </summary>
		bool m_hasSpecialEventBeenActive = false;
		/// <summary>
		/// Value of IsSeasonActive at the last check, used by GameUpdate in the same way to detect
		/// a change in the ranked season.
		/// </summary>
		bool m_hasRankedEventBeenActive = false;
		/// <summary>
		/// Separate season flag read only by the season-end time check; it is cleared once the end
		/// time passes, so that block runs once, and it is set again whenever the season state
		/// changes.
		/// </summary>
		bool m_hasRankedEventBeenActiveTimer = false;

		/// <summary>
		/// Button whose flow was last started from this page; Open uses it to restore focus on
		/// return and then clears it, and Deactivate reapplies it on forward transitions.
		/// </summary>
		UiButtonEvent m_lastSelected = null;

		// MenuPage Overrides ===================
		public override void Open(UiPage originatorPage)
		{
			// if coming from Press Start, re-enter history here so that there is always one page to move back to
			if (originatorPage != null && originatorPage.GetPageId() == MP_PressStart.c_pageId)
			{
				MenuSystem menu = MenuSystem.Instance();
				if (menu != null)
				{
					menu.AddPageToHistory(MP_Home.c_pageId);
				}
			}

			base.Open(originatorPage);

			// These handlers are added on every Open and removed only in Close, so a second Open
			// without a Close would subscribe them twice.
			UiServer.Instance().ConnectionStatus.OnStatusChanged += OnConnectionStatusChanged;
			UiServer.Instance().SessionStatus.OnStatusChanged += OnSessionStatusChanged;

			// The event button's press is wired here in code to OnSpecialEvent.
			m_buttonSpecialEvent.OnPressedAction = OnSpecialEvent;

			// Buttons are refreshed before the focus choice below, which reads each button's
			// interactable flag.
			m_buttonSpecialEvent.Set();
			m_buttonQuickPlay.Set();
			m_buttonRankedPlay.Set();
			m_buttonSkirmish.Set();

			bool selectQuickPlay = false;
			if (m_isTransitionForward)
			{
				// coming from Home screen - just choose first available option
				selectQuickPlay = true;
			}

			// coming from Career screen or another page in play flow
			else if (m_lastSelected != null && m_lastSelected.interactable)
			{
				SetSelected(m_lastSelected, false);
            }
			else if (originatorPage != null && originatorPage.GetPageId() == MP_Local_Play_Sign_In.c_pageId)
			{
				// Returning from the local sign-in page, which TriggerSkirmish forwards to, puts
				// focus back on skirmish.
				SetSelected(m_buttonSkirmish, false);
			}
			else if (LevelLoadingContext.Instance() != null)
			{
				// With no remembered button, the lobby type in the level loading context decides
				// focus; if the matching button is not interactable, the quick-play default below
				// is used instead.
				switch (LevelLoadingContext.Instance().LobbyType)
				{
					case ELobbyType.Event:
						if (m_buttonSpecialEvent.interactable)
						{
							SetSelected(m_buttonSpecialEvent, false);
						}
						else
						{
							selectQuickPlay = true;
						}
						break;
					case ELobbyType.Quick:
						if (m_buttonQuickPlay.interactable)
						{
							SetSelected(m_buttonQuickPlay, false);
						}
						else
						{
							selectQuickPlay = true;
						}
						break;
					case ELobbyType.Ranked:
						if (m_buttonRankedPlay.interactable)
						{
							SetSelected(m_buttonRankedPlay, false);
						}
						else
						{
							selectQuickPlay = true;
						}
						break;
					case ELobbyType.Local:
						if (m_buttonSkirmish.interactable)
						{
							SetSelected(m_buttonSkirmish, false);
						}
						else
						{
							selectQuickPlay = true;
						}
						break;
				}
			}

			// select a valid option
			if(selectQuickPlay)
			{
				// Quick play is preferred, and skirmish is the fallback when quick play is not
				// interactable.
				if(m_buttonQuickPlay.interactable)
				{
					SetSelected(m_buttonQuickPlay, false);
				}
				else
				{
					SetSelected(m_buttonSkirmish, false);
				}
			}

			// Cleared after use so an old choice does not steer focus on a later open; the trigger
			// methods set it again when a mode starts.
			m_lastSelected = null;

			SetActionList();

			// check for active events
			m_hasSpecialEventBeenActive = UiServer.Instance().IsEventActive();
			// These snapshots are taken after focus is chosen, so GameUpdate only reacts to
			// changes that happen later.
			m_hasRankedEventBeenActive = UiServer.Instance().IsSeasonActive();

			// The season-end watch is armed only if a season is active when the page opens.
			m_hasRankedEventBeenActiveTimer = UiServer.Instance().IsSeasonActive();
		}

		public override void Close(UiPage causativePage, bool force = false)
		{
			// Removes the handlers added in Open before the base close runs.
			UiServer.Instance().ConnectionStatus.OnStatusChanged -= OnConnectionStatusChanged;
			UiServer.Instance().SessionStatus.OnStatusChanged -= OnSessionStatusChanged;

			base.Close(causativePage, force);
		}

		public override void Deactivate()
		{
			// when transitioning forward, restore the last selected option
			if (m_lastSelected != null && m_isTransitionForward)
			{
				// Puts focus back on the button that started the flow, for example skirmish after
				// TriggerSkirmish has recorded it.
				SetSelected(m_lastSelected, false);
			}
			base.Deactivate();
		}

		public override void GameUpdate(UiTimeDelta timeDelta)
		{
			base.GameUpdate(timeDelta);

			// The action list is rebuilt every frame while the page is not off, so a switch
			// between online and offline shows within one frame.
			if (m_state != EState.eState_Off)
			{
				SetActionList();
			}

			// check for dynamic updates to active/inactive buttons
			m_buttonSpecialEvent.updateEvent();
			m_buttonRankedPlay.updateEvent();

			// check for season ended flag time
			DateTime seasonEndTime = UiServer.Instance().GetActiveSeasonEnd();
			// Both times are UTC. For example, with the timer flag set, a season end of 20:00:00
			// and a current time of 20:00:01, the ranked button is refreshed once and focus moves
			// to skirmish if it was on ranked.
			DateTime currentTime = Engine.UiCommon.TimeFormatter.ForceGetUTCTime();

			// if this is a timer flag, the season has ended, reset buttons and check selected option
			if(m_hasRankedEventBeenActiveTimer && currentTime > seasonEndTime)
			{
				// off, so set off
				m_buttonRankedPlay.Set();
				m_hasRankedEventBeenActiveTimer = false;

				// The ranked button has race, battle and elimination sub-buttons; focus on any of
				// them counts as ranked being selected.
				if (m_currentSelected == m_buttonRankedPlay || m_currentSelected == m_buttonRankedPlay.m_buttonRace || m_currentSelected == m_buttonRankedPlay.m_buttonBattle || m_currentSelected == m_buttonRankedPlay.m_buttonElimination)
				{
					// if selected, select skirmish
					SetSelected(m_buttonSkirmish, false);
				}
			}

			// Compares the live event state with the snapshot from Open or from the last change.
			if (UiServer.Instance().IsEventActive() != m_hasSpecialEventBeenActive)
			{
				// whenever this changes, reset
				m_buttonSpecialEvent.Set();

				// if special event is now off, check if previously selected
				m_hasSpecialEventBeenActive = UiServer.Instance().IsEventActive();

				if (m_hasSpecialEventBeenActive == false)
				{
					if (m_currentSelected == m_buttonSpecialEvent)
					{
						SetSelected(m_buttonSkirmish, false);
					}
				}
			}

			// A season change also re-arms the timer flag, so the end time of a newly started
			// season is watched.
			if (UiServer.Instance().IsSeasonActive() != m_hasRankedEventBeenActive)
			{
				// whenever this changes, reset
				m_buttonRankedPlay.Set();

                // if season is now off, check if previously selected
                m_hasRankedEventBeenActive = UiServer.Instance().IsSeasonActive();
				m_hasRankedEventBeenActiveTimer = UiServer.Instance().IsSeasonActive();

				if (m_hasRankedEventBeenActive == false)
				{
					if (m_currentSelected == m_buttonRankedPlay || m_currentSelected == m_buttonRankedPlay.m_buttonRace || m_currentSelected == m_buttonRankedPlay.m_buttonBattle || m_currentSelected == m_buttonRankedPlay.m_buttonElimination)
					{
						SetSelected(m_buttonSkirmish, false);
					}
				}
			}
		}

		// actions ===================
		void SetActionList()
		{
			// Online uses the default action set and offline uses the "offline" set.
			if(UiServer.Instance().IsOnline())
			{
				SetActions();
			}
			else
			{
				SetActions("offline");
			}
		}

		[UiActionable]
		public void OnEventButtonPressed()
		{
			// The event button only shows the tutorial popup when the tutorial is not complete;
			// otherwise this handler does nothing.
			bool triggerTutorial = ShouldTriggerTutorial();
			if (triggerTutorial)
			{
				PopupSystem.Trigger(m_popupTriggerTutorial, this);
			}
		}

		[UiActionable]
		public void OnRankedRace()
		{
			// Each ranked and quick handler wraps a matchmaking start in a callback for
			// TriggerOnlinePlay, which invokes it straight away.
			TriggerOnlinePlay(new SimpleCallback(TriggerRankedRace));
		}

		[UiActionable]
		public void OnRankedBattle()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerRankedBattle));
		}

		[UiActionable]
		public void OnRankedElimination()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerRankedElimination));
		}

		[UiActionable]
		public void OnRankedRandom()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerRankedRandom));
		}

		[UiActionable]
		public void OnQuickRace()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerQuickRace));
		}

		[UiActionable]
		public void OnQuickBattle()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerQuickBattle));
		}

		[UiActionable]
		public void OnQuickElimination()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerQuickElimination));
		}

		[UiActionable]
		public void OnQuickRandom()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerQuickRandom));
		}

		[UiActionable]
		public void OnSpecialEvent()
		{
			TriggerOnlinePlay(new SimpleCallback(TriggerSpecialEvent));
		}

		[UiActionable]
		public void OnSkirmish()
		{
			// Skirmish is blocked by the tutorial popup until the lead persona has completed the
			// tutorial.
			bool triggerTutorial = ShouldTriggerTutorial();

			if (triggerTutorial)
			{
				PopupSystem.Trigger(m_popupTriggerTutorial, this);
			}
			else
			{
				PersonaManager personaManager = PersonaManager.Instance();
				FrontendLobbyGroup frontendLobby = personaManager.FrontendLobby;
				// A group of two or more members must be left first; the popup offers cancel, or
				// continue, which leaves the group and then starts skirmish.
				if (frontendLobby.MemberCount >= 2)
				{
					PopupData popupData = PopupSystem.GetError(EPopupSize.Small, EErrorId.LeaveGroupToPressStart);
					popupData.SetFlags(PopupData.EFlags.Exitable | PopupData.EFlags.FreezeUi);
					popupData.SetButton(0, "lng_cancel", UiInput.EInputType.B, PopupSystem.OnSimpleCancel);
					popupData.SetButton(1, "lng_continue", UiInput.EInputType.A, PopupAction_OnSkirmishGroupErrorContinue);
					PopupSystem.Trigger(popupData);
				}
				else
				{
					TriggerSkirmish();
				}
			}
		}

		[UiActionable]
		public void OnSignIn()
		{
			UiServer.Instance().TriggerSignInWithCheck(null);
		}

		#region ParticipateStartMethods

		void TriggerRankedRace()
		{
			// Each trigger starts matchmaking with a lobby type and playlist, then records its
			// button for focus restoration; all ranked variants record the ranked button.
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Ranked, EPlaylistType.Race);
			m_lastSelected = m_buttonRankedPlay;
		}

		void TriggerRankedBattle()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Ranked, EPlaylistType.Battle);
			m_lastSelected = m_buttonRankedPlay;
		}

		void TriggerRankedElimination()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Ranked, EPlaylistType.Elimination);
			m_lastSelected = m_buttonRankedPlay;
		}

		void TriggerRankedRandom()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Ranked, EPlaylistType.Random);
			m_lastSelected = m_buttonRankedPlay;
		}

		void TriggerQuickRace()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Race);
			m_lastSelected = m_buttonQuickPlay;
		}

		void TriggerQuickBattle()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Battle);
			m_lastSelected = m_buttonQuickPlay;
		}

		void TriggerQuickElimination()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Elimination);
			m_lastSelected = m_buttonQuickPlay;
		}

		void TriggerQuickRandom()
		{
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Quick, EPlaylistType.Random);
			m_lastSelected = m_buttonQuickPlay;
		}

		void TriggerSpecialEvent()
		{
			// The special event always matchmakes with the Random playlist.
			UiMatchmaking.Instance().BeginMatchMaking(ELobbyType.Event, EPlaylistType.Random);
			m_lastSelected = m_buttonSpecialEvent;
		}

		public void PopupAction_OnSkirmishGroupErrorContinue()
		{
			FrontendLobbyGroup group = PersonaManager.Instance().FrontendLobby;
			group.LeaveGroup();

			TriggerSkirmish();
		}

		bool ShouldTriggerTutorial()
		{
			Persona localPersona = PersonaManager.Instance().LocalLeadPersona;
			DAOPlayerProgression dao = localPersona.GetDAO<DAOPlayerProgression>();
			// True while the lead persona's progression record says the tutorial is not complete.
			return !dao.TutorialComplete;
		}

		void TriggerSkirmish()
		{
			// Mutators, allowed vehicles and the playlist are cleared so settings from an earlier
			// match do not carry into skirmish.
			LevelLoadingContext.Instance().ClearMutators();
			LevelLoadingContext.Instance().ClearAllowedVehicles();
			LevelLoadingContext.Instance().CurrentPlaylist = null;
			MenuSystem.Instance().Forward(MP_Local_Play_Sign_In.c_pageId);
			// Recorded after Forward so Deactivate and the next Open can restore focus to
			// skirmish.
			m_lastSelected = m_buttonSkirmish;
		}
		#endregion

		// UiServer callbacks ===================
		public void OnConnectionStatusChanged(OnlineStatus.StatusType newStatus)
		{
			// status changed so reset buttons
			m_buttonSpecialEvent.Set();
			m_buttonQuickPlay.Set();
			m_buttonRankedPlay.Set();
			m_buttonSkirmish.Set();

			// online status - invalidate selected option - default to skirmish
			if (newStatus != OnlineStatus.StatusType.Online || m_currentSelected == null || !m_currentSelected.interactable)
			{
				SetSelected(m_buttonSkirmish, false);
			}
		}

		public void OnSessionStatusChanged(OnlineStatus.StatusType newStatus)
		{
			// status changed so reset buttons
			m_buttonSpecialEvent.Set();
			// Same refresh and focus rules as OnConnectionStatusChanged, applied to session status
			// changes.
			m_buttonQuickPlay.Set();
			m_buttonRankedPlay.Set();
			m_buttonSkirmish.Set();

			// online status - invalidate selected option - default to skirmish
			if (newStatus != OnlineStatus.StatusType.Online || m_currentSelected == null || !m_currentSelected.interactable)
			{
				SetSelected(m_buttonSkirmish, false);
			}
		}

		void TriggerOnlinePlay(SimpleCallback callback)
		{
			// Runs the callback synchronously; no online check happens here.
			callback();
		}
	}
}
