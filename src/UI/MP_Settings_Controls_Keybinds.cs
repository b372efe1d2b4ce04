/*
 * Lets the player rebind keyboard keys through a scrolling list with one row per entry in the
 * keybindings settings asset. Open builds the rows from the lead persona's custom keys. OnSelect
 * blanks the chosen row and enters a binding state, in which GameUpdate polls the keyboard each
 * frame until a supported key arrives; OnKeybindingApplied then stores it, first taking it away
 * from a row that already held it. A key of -1 marks a row as unbound, and OnBack refuses to leave
 * while any such row remains. Only a successful back reaches StoreValues, which swaps in a new
 * keyboard provider, writes the keys to the persona's options and activates the custom binding
 * set.
 */
using Engine;
using Engine.UI;
using Gameplay;
using UnityEngine;

namespace UI
{
    public class MP_Settings_Controls_Keybinds : MenuPage
    {
        /// <summary>
        /// Action set shown while waiting for a key. It is set in OnSelect and replaced by the
        /// default set once a key is applied or the binding is cancelled.
        /// </summary>
        const string c_actionOverrideRead = "during_read";

        [ShowInUiEditor()]
        public UiListDescription m_uiListDescription;
        [ShowInUiEditor()]
        public Scrollbar m_scrollbar;

        [ShowInUiEditor()]
        public GameObject m_panelFrontend;
        [ShowInUiEditor()]
        public GameObject m_panelGame;       
        [ShowInUiEditor()]
        public UiText m_textInfo;


        ScrollingList m_scrollingList;
        StandardListContentProvider m_standardContentProvider = new StandardListContentProvider();
        /// <summary>
        /// Keyboard provider polled for pressed keys. When no keyboard exists it is null, which
        /// turns off polling and the reset of its bindings. StoreValues replaces it with a new
        /// instance.
        /// </summary>
        KeyboardWin m_keyboardInput = null;
        /// <summary>
        /// Last list index copied to the scrollbar. Starting at -1 forces a sync on the first
        /// update.
        /// </summary>
        int m_storedIndex = -1;
        /// <summary>
        /// Key the row held before OnSelect blanked it, restored by OnKeybindingCancelled.
        /// </summary>
        int m_keyBeingChanged = -1;
        bool m_inBindingState = false;

        public static readonly int c_pageId = HashUtils.HashString("MP_Settings_Controls_Keybinds");
        public override int GetPageId()
        {
            return c_pageId;
        }

        public override bool IsPauseable()
        {
            if (GameStateManager.Instance().InGame == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Open(UiPage originatorPage)
        {
            SetAnimUseUnscaledTime(GameStateManager.Instance().InGame);
            base.Open(originatorPage);
            SetBackground();

            // The list and the keyboard are fetched before ProcessList. The content provider is
            // attached only after ProcessList has filled it.
            m_scrollingList = (ScrollingList)m_uiListDescription.GetListInstance();
            m_keyboardInput = GameInputModule.Instance().GetFirstInputOfType(GameInputModule.eDeviceType.Keyboard) as KeyboardWin;

            ProcessList();
            m_scrollingList.SetContentProvider(m_standardContentProvider);
        }

        public override void Close(UiPage causativePage, bool force = false)
        {
            if (m_isTransitionForward == false &&
                causativePage != null &&
                causativePage.GetPageId() == MP_Game.c_pageId)
            {
                Engine.UI.EngineUiModule.Instance().CurrentPlayer = null;
                GameStateLevel.Instance().SetGamePaused(false);
            }

            base.Close(causativePage, force);
        }

        public override void GameHandleInput(Player.Persona persona)
        {
            if (Engine.UI.EngineUiModule.Instance().CurrentPlayer != null)
                base.GameHandleInput(Engine.UI.EngineUiModule.Instance().CurrentPlayer);
            else
                base.GameHandleInput(persona);
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);

            // Keeps the scrollbar in step with the list, writing only when the list index has
            // changed.
            if (m_scrollingList != null && m_storedIndex != m_scrollingList.CurrentIndex)
            {
                m_storedIndex = m_scrollingList.CurrentIndex;
                m_scrollbar.CurrentIndex = m_scrollingList.CurrentIndex;
            }

            // Any key outside the skipped cases ends the binding state before it is applied, so a
            // single press binds only once. The skipped cases keep waiting for another key.
            if (m_inBindingState == true && m_keyboardInput != null)
            {
                int key = m_keyboardInput.GetCurrentPressedKey();
                switch (key)
                {
                    // Unsupported Keys
                    case -1:    // no key pressed
                    case 91:    // left Windows key
                    case 92:    // right Windows key
                    case 13:    // Enter
                    case 27:    // Escape
                    break;

                    default:
                        m_inBindingState = false;
                        OnKeybindingApplied(key);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows either the game or the frontend panel, and sets the list's animator and each
        /// entry's animator to unscaled or normal update to match the time mode chosen in Open.
        /// </summary>
        void SetBackground()
        {
            if (GameStateManager.Instance().InGame == true)
            {
                if (m_panelGame.activeSelf == false)
                    m_panelGame.SetActive(true);
                if (m_panelFrontend.activeSelf == true)
                    m_panelFrontend.SetActive(false);

                if (m_uiListDescription.animator != null &&
                    m_uiListDescription.animator.runtimeAnimatorController != null)
                    m_uiListDescription.animator.updateMode = AnimatorUpdateMode.UnscaledTime;

                int length = m_uiListDescription.ListEntries.Length;
                for (int i = 0; i < length; ++i)
                {
                    Animator anim = m_uiListDescription.ListEntries[i].GetComponent<Animator>();
                    if (anim != null)
                        anim.updateMode = AnimatorUpdateMode.UnscaledTime;
                }
            }
            else
            {
                if (m_panelGame.activeSelf == true)
                    m_panelGame.SetActive(false);
                if (m_panelFrontend.activeSelf == false)
                    m_panelFrontend.SetActive(true);

                if (m_uiListDescription.animator != null &&
                    m_uiListDescription.animator.runtimeAnimatorController != null)
                    m_uiListDescription.animator.updateMode = AnimatorUpdateMode.Normal;

                int length = m_uiListDescription.ListEntries.Length;
                for (int i = 0; i < length; ++i)
                {
                    Animator anim = m_uiListDescription.ListEntries[i].GetComponent<Animator>();
                    if (anim != null)
                        anim.updateMode = AnimatorUpdateMode.Normal;
                }
            }
        }

        /// <summary>
        /// Rebuilds every row from scratch. Row i is given the setting whose enum value is i, so
        /// the asset array must follow the enum order. Keys always come from the local lead
        /// persona, never from the UI's current player, and the scrollbar is sized to the row
        /// count.
        /// </summary>
        void ProcessList()
        {
            int length = 0;
            m_standardContentProvider.Clear();

            Player.Persona persona = Player.PersonaManager.Instance().LocalLeadPersona;
            Player.DAOPlayerOptions options = persona.GetDAO<Player.DAOPlayerOptions>();

            ControlsKeybindingsSettingsProperties prop = GameAssetSystem.GetAsset<ControlsKeybindingsSettingsProperties>();
            length = prop.ControlsKeybindingsSettingsArray.Count;
            options.SetupCustomkeybindings();
            for (int i = 0; i < length; ++i)
            {
                int key = options.GetCustomKeyForSetting((ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings)i);

                KeyBindingItemEntryDescription desc = new KeyBindingItemEntryDescription(i, (ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings)i, prop.ControlsKeybindingsSettingsArray[i], this, key);
                m_standardContentProvider.Add(desc);
            }

            m_scrollbar.NumEntries = length;
        }

        [UiActionable()]
        public void OnSelect()
        {
            // Setting the row to -1 shows it as unbound while waiting for a key. The old key is
            // kept so that cancelling can restore it.
            if (m_scrollingList != null && m_scrollingList.CurrentEntry != null)
            {
                KeyBindingItemEntryDescription desc = m_scrollingList.CurrentEntry as KeyBindingItemEntryDescription;

                m_keyBeingChanged = desc.Key;

                desc.Key = -1;
                
                SetActions(c_actionOverrideRead);
                m_inBindingState = true;
            }
        }

        /// <summary>
        /// Reverts the keyboard provider's custom set to its defaults, clears every custom key in
        /// the lead persona's options to -1, runs SetupCustomkeybindings again and rebuilds the
        /// rows from the result. Nothing is cloud-saved here.
        /// </summary>
        [UiActionable()]
        public void OnResetAction()
        {
            if (m_keyboardInput != null)
            {
                m_keyboardInput.RevertCustomToDefaultBindingSet();
            }

            Player.Persona persona = Player.PersonaManager.Instance().LocalLeadPersona;
            Player.DAOPlayerOptions options = persona.GetDAO<Player.DAOPlayerOptions>();

            int listLength = m_standardContentProvider.GetEntryCount();
            for (int j = 0; j < listLength; ++j)
            {
                // Uses the row count as the number of settings, relying on ProcessList having made
                // one row per setting.
                options.SetCustomKeyForSetting((ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings)j, -1);
            }

            options.SetupCustomkeybindings();
            ProcessList();
        }

        /// <summary>
        /// Called from GameUpdate with the pressed key. Only the first row found holding the same
        /// key (or the other Control key) loses it and drops to -1, which then blocks OnBack until
        /// that row is rebound. For example, binding key 65 to row 2 while row 5 holds 65 leaves
        /// row 5 at -1.
        /// </summary>
        public void OnKeybindingApplied(int key)
        {
            if (m_scrollingList != null && m_scrollingList.CurrentEntry != null)
            {
                KeyBindingItemEntryDescription desc = m_scrollingList.CurrentEntry as KeyBindingItemEntryDescription;

                // Every row in the provider is searched for a clash, including rows scrolled off
                // screen.
                int listLength = m_standardContentProvider.GetEntryCount();
                for (int j = 0; j < listLength; ++j)
                {
                    KeyBindingItemEntryDescription entryDesc = m_standardContentProvider.GetEntry(j) as KeyBindingItemEntryDescription;

                    // Is this bound on the keyboard ?
                    if (entryDesc != null)
                    {
                        // Is the button already used for the same thing ? (left and right Control count as one)
                        if (entryDesc.Key == key || ((key == 163 && entryDesc.Key == 162) || (key == 162 && entryDesc.Key == 163)))
                        {
                            entryDesc.Key = -1;
                            break;
                        }
                    }
                }

                // Assigned after the search, so the current row, which still holds -1, can never
                // be the row that gets cleared.
                desc.Key = key;

                SetActions();
            }
        }

        [UiActionable()]
        public void OnKeybindingCancelled()
        {
            if (m_scrollingList != null && m_scrollingList.CurrentEntry != null)
            {
                // Restores the key saved by OnSelect and leaves the binding state, without looking
                // for clashes.
                KeyBindingItemEntryDescription desc = m_scrollingList.CurrentEntry as KeyBindingItemEntryDescription;

                desc.Key = m_keyBeingChanged;
                SetActions();
                m_inBindingState = false;
            }
        }

        [UiActionable()]
        public void OnBack()
        {
            // Stays on the page when an unbound row is found. Otherwise the values have already
            // been stored by the time Back runs.
            if (CheckBeforeStoreValues() == false)
                MenuSystem.Instance().Back();
        }


        /// <summary>
        /// Returns true when any row has key -1; in that case it shows a popup and stores nothing.
        /// Returns false after storing all values. An empty list counts as having no error, so it
        /// still stores.
        /// </summary>
        public bool CheckBeforeStoreValues()
        {
            int listLength = m_standardContentProvider.GetEntryCount();
            bool errorInList = false;

            // Check the list and trigger an error popup if found any empty entries
            for (int i = 0; i < listLength; ++i)
            {
                KeyBindingItemEntryDescription desc = m_standardContentProvider.GetEntry(i) as KeyBindingItemEntryDescription;

                if (desc.Key == -1)
                {
                    errorInList = true;
                    break;
                }
            }

            if (errorInList == true)
            {
                PopupSystem.Trigger(PopupSystem.Instance().VideoSettingsNulledTrigger);
            }
            else
            {
                StoreValues();
            }

            return errorInList;
        }

        /// <summary>
        /// Finds the first keyboard provider in the module's list. If there is one, a new
        /// KeyboardWin takes its slot there and in the connected list, and each local non-NPC
        /// persona's single-player and multiplayer bindings are moved from the old instance to the
        /// new one. Then every row's key is written into the lead persona's options and loaded into
        /// the keyboard as its active custom set.
        /// </summary>
        public void StoreValues()
        {
            // Set Input Provider
            InputProvider[] inputProviders = GameInputModule.Instance().AllInputProviders;
            InputProvider oldInputProvider = null;
            int allProviderLength = inputProviders.Length;
            int providerIndex = -1;
            for (int i = 0; i < allProviderLength; ++i)
            {
                if (inputProviders[i].GetDeviceType() == GameInputModule.eDeviceType.Keyboard)
                {
                    oldInputProvider = inputProviders[i];
                    providerIndex = i;
                    break;
                }
            }

            if (oldInputProvider != null && providerIndex != -1)
            {
                int personaCount = Player.PersonaManager.Instance().GetPersonaCount();

                // We need to create a new instance of KeyboardWin (like we do on startup) so that the GameInputModule is refreshed and ties to the right instances.
                // Sadly, we can't trigger the refresh of persona's mappings.
                inputProviders[providerIndex] = null;
                m_keyboardInput = new KeyboardWin();
                inputProviders[providerIndex] = m_keyboardInput;

                for (int i = 0; i < personaCount; ++i)
                {
                    Player.Persona p = Player.PersonaManager.Instance().GetPersonaByIndex(i);

                    if (p.IsLocal == true && p.IsNPC == false)
                    {
                        // We need to keep track of last input if it was set to keyboard as we'll set it the new one
                        bool isKeyboardLastInput = (p.LastInput == oldInputProvider);

                        // First remove and correct the SinglePlayer input provider
                        if (p.HasInputProvider(oldInputProvider, GameInputModule.eInputType.SinglePlayer) == true)
                        {
                            // Remove the old instance and replace with new
                            p.RemoveInputProvider(oldInputProvider, GameInputModule.eInputType.SinglePlayer);
                            p.AddInputProvider(inputProviders[providerIndex], GameInputModule.eInputType.SinglePlayer);
                        }

                        // Second remove and correct the Multiplayer input provider
                        if (p.HasInputProvider(oldInputProvider, GameInputModule.eInputType.Multiplayer) == true)
                        {
                            // Remove the old instance and replace with new
                            p.RemoveInputProvider(oldInputProvider, GameInputModule.eInputType.Multiplayer);
                            p.AddInputProvider(inputProviders[providerIndex], GameInputModule.eInputType.Multiplayer);
                        }

                        // Set Last input
                        if (isKeyboardLastInput == true)
                            p.SetLastInputToKeyboard();
                        
                    }
                }

                // Set Connected Input Provider
                InputProvider[] connectedInputProviders = GameInputModule.Instance().ConnectedInputProviders;
                allProviderLength = connectedInputProviders.Length;
                for (int i = 0; i < allProviderLength; ++i)
                {
                    if (connectedInputProviders[i] == oldInputProvider)
                    {
                        connectedInputProviders[i] = m_keyboardInput;
                        break;
                    }
                }
            }

            // Keys go into the options by row index, the reverse of the enum cast in ProcessList.
            Player.Persona persona = Player.PersonaManager.Instance().LocalLeadPersona;
            Player.DAOPlayerOptions options = persona.GetDAO<Player.DAOPlayerOptions>();

            int length = m_standardContentProvider.GetEntryCount();
            for (int i = 0; i < length; ++i)
            {
                KeyBindingItemEntryDescription desc = m_standardContentProvider.GetEntry(i) as KeyBindingItemEntryDescription;
                int key = desc.Key;
                options.SetCustomKeyForSetting((ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings)i, key);
            }
            // The custom set is rebuilt from the options just written before it is made the active
            // set.
            m_keyboardInput.UpdateCustomBindingSet();
            m_keyboardInput.SwitchToCustomBindingSet();

            // Only the lead persona's options are written and cloud-saved.
            persona.TriggerCloudSave();
        }
    }

}
