/*
 * Runs the press-start screen. On open it resets input mode, personas, server state, matchmaking,
 * spinners, popups and overlays, and creates the valid sound events. Each frame while the page is
 * on, it waits for a start press while the server is uninitialised, then forwards to Home, or
 * Play, once the server is no longer busy. OnPressedStart builds the lead persona around the
 * pressing controller, attaches the other inputs and starts the server. Close switches audio to
 * the front end, releases the sound events, resets matchmaking and reloads keyboard bindings.
 */
using System;

using UnityEngine;

using Engine;
using Engine.Audio;
using Engine.UI;

using Player;

namespace UI
{
	public class MP_PressStart : MenuPage
	{
		// Pages ===================
		public static readonly int c_pageId = HashUtils.HashString("MP_PressStart");
		public override int GetPageId()
		{
			return c_pageId;
		}

		[ShowInUiEditor]
		public SoundEventDescription m_pressStartAudioDescription;
		[ShowInUiEditor]
		public SoundEventDescription m_welcomeAudioDescription;
		private SoundEvent m_pressStartAudioEvent;
		private SoundEvent m_welcomeAudioEvent;
		[ShowInUiEditor]
		public GameObject m_objectPressStart;
		/// <summary>
		/// Controller that pressed start; it is null while waiting and cleared by OnPressedStart,
		/// OnCancel and Open.
		/// </summary>
		private InputProvider m_controllerThatPressedStart;

		// for skipping back to Play menu
		bool m_skipToPlayMenu = false;

		// MenuPage Overrides ===================
		public override void Open(UiPage originatorPage)
		{
			base.Open(originatorPage);

			// A sound event is created only when its description is valid; otherwise it stays null
			// and the Play and Unlink calls below skip it.
			if (m_pressStartAudioDescription.IsValid())
			{
				m_pressStartAudioEvent = UiAudio.CreateUISoundEvent(m_pressStartAudioDescription);
			}

			if (m_welcomeAudioDescription.IsValid())
			{
				m_welcomeAudioEvent = UiAudio.CreateUISoundEvent(m_welcomeAudioDescription);
			}

			AudioSystem.Instance().m_musicManager.StartMusic(MusicType.Boot, false);
			AudioSystem.Instance().m_flowManager.StartFlow(FlowType.PressStartScreen);

			// The video-capture state events are declared in the state-setting region and exposed
			// through its properties.
			if (m_setStateVideoCaptureOnDescription.IsValid())
			{
				m_setStateVideoCaptureOnEvent =  UiAudio.CreateUISoundEvent(m_setStateVideoCaptureOnDescription);
			}

			if (m_setStateVideoCaptureOffDescription.IsValid())
			{
				m_setStateVideoCaptureOffEvent = UiAudio.CreateUISoundEvent(m_setStateVideoCaptureOffDescription);
			}

			GameInputModule.Instance().SetInputType(GameInputModule.eInputType.SinglePlayer);
			// Personas are cleaned and the server is reset so that sign-in starts fresh from this
			// screen.
			PersonaManager.Instance().Clean();

			UiServer.Instance().TriggerReset();

			//Close spinners from past activities
			if (OverlaySystem.Instance().IsPageOpen(OP_Connecting.c_pageId))
			{
				UiPage page = OverlaySystem.Instance().GetPageById(OP_Connecting.c_pageId);
				page.Close(this, false);
			}

			// Cancels any matchmaking left over from an earlier activity.
			UiMatchmaking.Instance().TriggerMatchmakingCancel(null, true);


			// always close popups on returning to PressStart
			PopupSystem.Instance().TriggerCloseOnEnterPressStart();

			// close any overlay pages
			GameStateFrontend.CloseOverlayPages();
			m_controllerThatPressedStart = null;
			// Cleared on every open, so the forward goes to Home unless the flag is set again.
			m_skipToPlayMenu = false;
		}

		public override void Close(UiPage causativePage, bool force = false)
		{
			AudioSystem.Instance().m_musicManager.StartMusic(MusicType.FrontEnd, false);
			AudioSystem.Instance().m_flowManager.StartFlow(FlowType.FrontEnd);

			if (m_pressStartAudioEvent != null)
			{
				m_pressStartAudioEvent.Unlink();
				m_pressStartAudioEvent = null;
			}
			if (m_welcomeAudioEvent != null)
			{
				m_welcomeAudioEvent.Unlink();
				m_welcomeAudioEvent = null;
			}

			UiMatchmaking.Instance().Reset();

			//Refresh the bindings set to be sure the most up to date are in.
			KeyboardWin keyboard = GameInputModule.Instance().GetFirstInputOfType(GameInputModule.eDeviceType.Keyboard) as KeyboardWin;
			// Reads the keyboard input as KeyboardWin and reloads and switches to its custom
			// bindings before leaving the screen.
			keyboard.UpdateCustomBindingSet();
			keyboard.SwitchToCustomBindingSet();

			base.Close(causativePage, force);
		}

		public override void GameUpdate(UiTimeDelta timeDelta)
		{
			base.GameUpdate(timeDelta);

			if (m_state == EState.eState_On)
			{
				// An uninitialised server means the screen is waiting for start; after
				// TriggerStart moves it on, the else branch hides the prompt and waits until the
				// server is not busy.
				if (UiServer.Instance().IsUninitialised())
				{
					if (!m_objectPressStart.activeSelf)
					{
						m_objectPressStart.SetActive(true);
					}
					// here we display the press start message and wait for input

					if (m_controllerThatPressedStart == null)
					{
						// Input is polled only when no popup is open or queued, so no start press
						// is taken while a popup is showing or waiting.
						if (!PopupSystem.Instance().IsPopupOpenOrQueued() )
						{
							m_controllerThatPressedStart = GameInputModule.Instance().CheckForPressStart();
						}

						if (m_controllerThatPressedStart != null)
						{
							OnPressedStart();	
						}
					}
				}
				else
				{
					if (m_objectPressStart.activeSelf)
					{
						m_objectPressStart.SetActive(false);
					}

					if (!UiServer.Instance().IsBusy())
					{
						// Skip another shot to Press Start if we're bailing back to the Play menu
						int pageToForwardTo = MP_Home.c_pageId;
						// The skip flag chooses Play over Home; Play's Open then adds Home to
						// history when it comes from this page.
						if (m_skipToPlayMenu)
						{
							pageToForwardTo = MP_Play.c_pageId;
						}
						MenuSystem.Instance().Forward(pageToForwardTo);
						AudioSystem.Instance().m_musicManager.StartMusic(MusicType.FrontEnd, false);
					}

				}
			}
		}

		public void OnCancel()
		{
			// Undoes a start press by restoring single-player input, cleaning personas and
			// forgetting the controller.
			GameInputModule.Instance().SetInputType(GameInputModule.eInputType.SinglePlayer);
			PersonaManager.Instance().Clean();
			m_controllerThatPressedStart = null;
		}

		private void OnPressedStart()
		{
			GameManager gameMgr = GameManager.Instance();
			PersonaManager personaMgr = PersonaManager.Instance();
			if (m_pressStartAudioEvent != null)
			{
				m_pressStartAudioEvent.Play();
			}

			if (m_welcomeAudioEvent != null)
			{
				m_welcomeAudioEvent.Play();
			}

			GameInputModule gameModule = gameMgr.GetGameModule<GameInputModule>();

			personaMgr.Clean();

			if(m_controllerThatPressedStart != null)
			{
				Player.PlatformID combinedLeadID = PersonaManager.ConstructLocalLeadPlatformId();

				// The lead persona gets the pressing controller; every other input provider is
				// then added to the same persona as single-player input.
				personaMgr.NewLeadPersona(combinedLeadID, m_controllerThatPressedStart);
				Persona leadPersona = personaMgr.LocalLeadPersona;

				//Add the rest of the connected devices
				int numCoOps = gameModule.AllInputProviders.Length;
				for(int input=0; input < numCoOps; ++input)
				{
					if(m_controllerThatPressedStart != gameModule.AllInputProviders[input])
						leadPersona.AddInputProvider(gameModule.AllInputProviders[input], GameInputModule.eInputType.SinglePlayer);
				}

				leadPersona.SetLastValidInput(m_controllerThatPressedStart);
			}
			else
			{
				// Without a recorded controller, the first valid input provider becomes the lead
				// persona's input.
				personaMgr.NewLeadPersona(PersonaManager.ConstructLocalLeadPlatformId(), gameModule.GetFirstValidInputProvider());
			}

			OP_Spinner spinner = OverlaySystem.Instance().GetPageById(OP_Spinner.c_pageId) as OP_Spinner;
			if(spinner != null)
			{
				// The spinner registers its persona callback only after the lead persona exists.
				spinner.RegisterPersonaCallback();
			}

			// Cleared before TriggerStart so GameUpdate will not fire another start from the same
			// press.
			m_controllerThatPressedStart = null;
			UiServer.Instance().TriggerStart(null, true);

		}
		#region state setting
		[ShowInUiEditor]
		public SoundEventDescription m_setStateVideoCaptureOnDescription;
		[ShowInUiEditor]
		public SoundEventDescription m_setStateVideoCaptureOffDescription;

		private SoundEvent m_setStateVideoCaptureOnEvent;
		private SoundEvent m_setStateVideoCaptureOffEvent;

		/// <summary>
		/// Read-only access to the video-capture sound events created in Open, which may be null if
		/// their descriptions were invalid.
		/// </summary>
		public SoundEvent SetStateVideoCaptureOnEventDontUseThis { get { return m_setStateVideoCaptureOnEvent; } }
		public SoundEvent SetStateVideoCaptureOffEventDontUseThis { get { return m_setStateVideoCaptureOffEvent; } } 
		#endregion
    }
}
