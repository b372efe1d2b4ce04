/*
 * Drives the multiplayer home menu page. On each open it switches input to single-player and sets
 * badges on the garage, loot box and player-info buttons from the lead local persona's unlock and
 * progression data. It also fixes which layout panel and debug controls are visible. GameUpdate
 * re-applies the action list every frame, so the online or "offline" action set follows the server
 * connection while the page is shown. The UiActionable handlers navigate through MenuSystem, and
 * leaving or opening rankings can be guarded by popups whose buttons call back into
 * PopupAction_OnPressedBackGroupLeave, PopupAction_OnPressedBackMatchmakingCancel or OnSignIn.
 */
using Engine;
using Engine.Audio;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Gameplay;
namespace UI
{
    public class MP_Home : MenuPage
    {
        // Layouts
        [ShowInUiEditor]
        public GameObject m_panelSmall;

        [ShowInUiEditor]
        public GameObject m_panelLarge;
        
        // Main menu buttons
        [ShowInUiEditor]
        public UiButton m_buttonPlay;

        [ShowInUiEditor]
        public UiButton m_buttonGarage;

        [ShowInUiEditor]
        public UiButton m_buttonLootBoxes;

        [ShowInUiEditor]
        public UiButton m_buttonRankings;

        [ShowInUiEditor]
        public UiButton m_buttonPlayerInfo;

        [ShowInUiEditor]
        public UiButton m_buttonSettings;

        [ShowInUiEditor]
        public UiButton m_buttonQuit;

        [ShowInUiEditor]
        public GameObject m_panelDebug;

        [ShowInUiEditor]
        public UiButton m_buttonDebug;

        /// <summary>
        /// Alternate loot box badge objects; CheckWhichLootboxesNotificationToShow leaves exactly
        /// one of this pair active, depending on whether the box count fits in two digits.
        /// </summary>
        [ShowInUiEditor]
        public GameObject m_lootBoxTwoDigits;

        [ShowInUiEditor]
        public GameObject m_lootBoxThreeDigits;

        /// <summary>
        /// The page id is the hash of the page name; GetPageId returns it, and navigation passes
        /// such static ids to MenuSystem.Forward, as OnRankingsPressed does with
        /// MP_Rankings_Your_Rank.c_pageId.
        /// </summary>
        public static readonly int c_pageId = HashUtils.HashString("MP_Home");
        public override int GetPageId()
        {
            return c_pageId;
        }

        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);

            // Input is reset to single-player on every open, before any badge or layout work.
            GameInputModule.Instance().SetInputType(GameInputModule.eInputType.SinglePlayer);

            if (m_buttonGarage != null)
            {
                // The garage badge shows when any new unlock has a type other than PlayerTitle,
                // and the loop stops at the first such unlock. Example: new unlocks [title,
                // non-title] skip the title and set the flag on the second entry. An empty
                // NewUnlocks list clears the badge.
                bool shouldGarageNotify = false;
                var currentP = Player.PersonaManager.Instance().LocalLeadPersona;
                var currentPDAOUnlocks = currentP.GetDAO<Player.DAOPlayerUnlocks>();

                var progressionSystem = Gameplay.Progression.ProgressionSystem.Instance();
                for (int i = 0, iCount = currentPDAOUnlocks.NewUnlocks.Count; i < iCount; ++i)
                {
                    string unlockId = currentPDAOUnlocks.NewUnlocks[i];
                    var unlockDescription = progressionSystem.GetUnlockDescriptionFromId(unlockId);
                    if (unlockDescription.GetUnlockType() != Progression.Shared.ERewardType.PlayerTitle)
                    {
                        shouldGarageNotify = true;
                        break;
                    }
                }
                m_buttonGarage.SetNotification(shouldGarageNotify);
            }
            if (m_buttonLootBoxes != null)
            {
                var currentP = Player.PersonaManager.Instance().LocalLeadPersona;
                var progression = currentP.GetDAO<Player.DAOPlayerProgression>();
                // Any positive box count shows the badge. Zero clears it and skips the digit-width
                // check, so the two-digit and three-digit objects keep whatever state they already
                // had.
                bool shouldLootBoxesNotify = progression.Boxes > 0;
                m_buttonLootBoxes.SetNotification(shouldLootBoxesNotify);

                if (shouldLootBoxesNotify)
                {
                    CheckWhichLootboxesNotificationToShow(currentP);
                }
            }
            if (m_buttonPlayerInfo != null)
            {
                // This is the mirror of the garage test: the badge shows only if some new unlock
                // is a PlayerTitle. One NewUnlocks list holding both titles and other rewards
                // lights both buttons.
                bool shouldPlayerInfoNotify = false;
                var currentP = Player.PersonaManager.Instance().LocalLeadPersona;
                var currentPDAOUnlocks = currentP.GetDAO<Player.DAOPlayerUnlocks>();
                
                var progressionSystem = Gameplay.Progression.ProgressionSystem.Instance();
                for (int i = 0, iCount = currentPDAOUnlocks.NewUnlocks.Count; i < iCount; ++i)
                {
                    string unlockId = currentPDAOUnlocks.NewUnlocks[i];
                    var unlockDescription = progressionSystem.GetUnlockDescriptionFromId(unlockId);
                    if (unlockDescription.GetUnlockType() == Progression.Shared.ERewardType.PlayerTitle)
                    {
                        shouldPlayerInfoNotify = true;
                        break;
                    }
                }
                m_buttonPlayerInfo.SetNotification(shouldPlayerInfoNotify);
            }

            // Because isConsole is set to true, this block runs on every open. It activates the
            // large panel, deactivates the small one and shows the quit button, and the activeSelf
            // checks skip SetActive when the state already matches.
            bool isConsole = true;
            if (isConsole)
            {
				//(set large menu button visible)
                const bool c_showLargeButtons = true;
                if (m_panelLarge.activeSelf != c_showLargeButtons)
                {
                    m_panelLarge.SetActive(c_showLargeButtons);
                }
                if (m_panelSmall.activeSelf == c_showLargeButtons)
                {
                    m_panelSmall.SetActive(!c_showLargeButtons);
                }
                m_buttonQuit._SetActive(isConsole);
            }
            // The debug panel and its button are hidden on every open.
            if (m_panelDebug.activeSelf)
                m_panelDebug.SetActive(false);

            m_buttonDebug._SetActive(false);
            
            //set the action list
            SetActionList();
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);

            //Update the button states
            SetActionList();
        }

        /// <summary>
        /// When the server reports online, the default action set is used; otherwise the "offline"
        /// set is used. This runs on open and each frame, so a change in connection switches the
        /// actions within one update.
        /// </summary>
        public void SetActionList()
        {
            if (UiServer.Instance().IsOnline())
            {
                SetActions();
            }
            else
            {
                SetActions("offline");
            }
        }
        /// <summary>
        /// Boxes from 0 to 99 use the two-digit object, and 100 or more use the three-digit one.
        /// Example: 99 sets showTwoDigits to true; 100 activates the three-digit object and
        /// deactivates the two-digit one. Open calls this only when the count is positive.
        /// </summary>
        public void CheckWhichLootboxesNotificationToShow(Player.Persona persona)
        {
            var progression = persona.GetDAO<Player.DAOPlayerProgression>();
            bool showTwoDigits = progression.Boxes <= 99;
            if (m_lootBoxThreeDigits.activeSelf != !showTwoDigits)
            {
                m_lootBoxThreeDigits.SetActive(!showTwoDigits);
            }

            if (m_lootBoxTwoDigits.activeSelf != showTwoDigits)
            {
                m_lootBoxTwoDigits.SetActive(showTwoDigits);
            }
        }
        //
        // Actions
        //

        [UiActionable]
        public void OnBackPressed()
        {
            //if we're in a matchmaking process then open a popup to ask if they want to cancel their matchmaking
            if (!UiMatchmaking.Instance().IsBusy())
            {
                // we are in a group, confirm we mean it
                var groupLobby = Player.PersonaManager.Instance().FrontendLobby;
                // With two or more members in the frontend lobby, going back asks for confirmation
                // first. Its continue button leads to PopupAction_OnPressedBackGroupLeave, which
                // performs the same Back as the solo path.
                if (groupLobby.MemberCount >= 2)
                {
                    PopupData groupPopup = PopupSystem.GetError(EPopupSize.Small, EErrorId.LeaveGroupToPressStart);
                    groupPopup.SetFlags(PopupData.EFlags.Exitable | PopupData.EFlags.FreezeUi);
                    groupPopup.SetButton(0, "lng_cancel", UiInput.EInputType.B, PopupSystem.OnSimpleCancel);
                    groupPopup.SetButton(1, "lng_continue", UiInput.EInputType.A, PopupAction_OnPressedBackGroupLeave);
                    PopupSystem.Trigger(groupPopup, null);
                }
                else
                {
                    MenuSystem.Instance().Back();
                }
            }
            else
            {
                // While matchmaking is busy, back raises a cancel prompt instead. Continue goes to
                // PopupAction_OnPressedBackMatchmakingCancel, which navigates back only if the
                // cancel succeeds.
                PopupData popupData = PopupSystem.GetError(EPopupSize.Small, EErrorId.CancelMatchmakingToPressStart);
                popupData.SetFlags(PopupData.EFlags.Exitable | PopupData.EFlags.FreezeUi);
                popupData.SetButton(0, "lng_cancel", UiInput.EInputType.B, PopupSystem.OnSimpleCancel);
                popupData.SetButton(1, "lng_continue", UiInput.EInputType.A, PopupAction_OnPressedBackMatchmakingCancel);
                PopupSystem.Trigger(popupData, null);
            }
        }

        [UiActionable]
        public void OnRankingsPressed()
        {
            // Check if the player is not logged in and trigger UI to sign in
            if (!UiServer.Instance().IsOnline())
            {
                // An offline player gets an error popup whose connect button calls OnSignIn; the
                // rankings page opens only when the server is online.
                PopupData popupData = PopupSystem.GetError(EPopupSize.Small, EErrorId.UnableToAccessLeaderboards);
                popupData.SetFlags(PopupData.EFlags.Exitable | PopupData.EFlags.FreezeUi);
                popupData.SetButton(0, "lng_cancel", UiInput.EInputType.B, PopupSystem.OnSimpleCancel);
                popupData.SetButton(1, "lng_connect", UiInput.EInputType.A, OnSignIn);
                PopupSystem.Trigger(popupData, null);
            }
            else
            {
                MenuSystem.Instance().Forward(MP_Rankings_Your_Rank.c_pageId);
            }
        }

        [UiActionable]
        public void OnQuitPressed()
        {
            // Quitting is not immediate: this only raises the popup system's preset
            // quit-to-desktop popup.
            PopupSubsystem popups = PopupSystem.Instance();
            PopupSystem.Trigger(popups.QuitToDesktopTrigger, null);
        }

        [UiActionable]
        public void OnExitGame()
        {
            Application.Quit();
        }

        [UiActionable]
        public void OnChangeProfile()
        {
        }

        [UiActionable]
        public void OnPlayPressed()
        {
                // Connection is connected but no session
            if (UiServer.Instance().ConnectionStatus.Status == OnlineStatus.StatusType.Online &&
                UiServer.Instance().SessionStatus.Status == OnlineStatus.StatusType.Offline)
            {
                // An online connection without a session triggers a server check. The play page is
                // opened in every case, without waiting for that check.
                UiServer.Instance().TriggerCheck();
            }

            {
                MenuSystem.Instance().Forward(MP_Play.c_pageId);
            }
        }
        
        [UiActionable]
        public void OnSignIn()
        {
            UiServer.Instance().TriggerSignInWithCheck();
        }


        public void PopupAction_OnPressedBackGroupLeave()
        {
            MenuSystem.Instance().Back();
        }

        public void PopupAction_OnPressedBackMatchmakingCancel()
        {
            // The cancel call reports success. On failure the page stays open and an OK-only error
            // popup is raised.
            bool success = UiMatchmaking.Instance().TriggerMatchmakingCancel();

            if (success)
            {
                MenuSystem.Instance().Back();
            }
            else
            {
                //if the matchmaking cancelation fails then let the user know
                PopupData failedPopupData = PopupSystem.GetError(EPopupSize.Small, EErrorId.FailedToCancelMatchmaking);
                failedPopupData.SetButton(0, "lng_ok", UiInput.EInputType.A, PopupSystem.OnSimpleCancel);
                failedPopupData.SetFlags(PopupData.EFlags.Exitable | PopupData.EFlags.FreezeUi);
                PopupSystem.Trigger(failedPopupData, null);
            }
        }
    }
}
