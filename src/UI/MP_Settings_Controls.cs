/*
 * Shows the controls settings page. The rows depend on context: in the frontend it lists
 * vibration, joypad configuration and key bindings, while in game it lists either the pad rows or
 * key bindings alone, depending on the persona's last input device. Open runs its steps in a fixed
 * order: SetList reads the persona chosen by SetPersona, and BuildList and LoadValues read the
 * list and count that SetList leaves. Toggle i always stands for m_settingsList[i], so loading,
 * saving and every input handler map toggles back to settings by that index. Edited values reach
 * the persona's options only through SaveValues, which OnBack calls.
 */
using Engine;
using Engine.UI;
using Gameplay;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class MP_Settings_Controls : MenuPage
    {
        [ShowInUiEditor()]
        public UiToggleSettingsArray m_uiToggleArray = new UiToggleSettingsArray(0);
        [ShowInUiEditor()]
        public UiPadMappingLayout m_xboneLayout;
        [ShowInUiEditor()]
        public UiPadMappingLayout m_ps4Layout;
        [ShowInUiEditor()]
        public UiPadMappingLayout m_steamLayout;
        [ShowInUiEditor()]
        public GameObject m_panelFrontend;
        [ShowInUiEditor()]
        public GameObject m_panelGame;

        /// <summary>
        /// Persona whose options are shown and saved. SetPersona sets it to the UI's current player
        /// when one is set, and otherwise to the local lead persona.
        /// </summary>
        Player.Persona m_persona;
        SettingsTableHelper m_settingsTableHelper = new SettingsTableHelper();
        List<SettingsElement> m_entryList = new List<SettingsElement>();
        /// <summary>
        /// Settings shown for the current open, always one of the three constant arrays below.
        /// m_total is its length: 3 for the full list, 2 for the pad list and 1 for the keyboard
        /// list.
        /// </summary>
        ControlsSettingsProperties.EControlsSettings[] m_settingsList;
        int m_total;

        /// <summary>
        /// Full list used in the frontend. The pad and keyboard lists below are its in-game
        /// subsets.
        /// </summary>
        readonly ControlsSettingsProperties.EControlsSettings[] c_settingsWin = {        ControlsSettingsProperties.EControlsSettings.Vibration,
                                                                                    ControlsSettingsProperties.EControlsSettings.JoypadConfiguration,
                                                                                    ControlsSettingsProperties.EControlsSettings.KeyBindings  };

        readonly ControlsSettingsProperties.EControlsSettings[] c_settingsWinPad = {ControlsSettingsProperties.EControlsSettings.Vibration,
                                                                                    ControlsSettingsProperties.EControlsSettings.JoypadConfiguration  };

        readonly ControlsSettingsProperties.EControlsSettings[] c_settingsWinKeyboard = {  ControlsSettingsProperties.EControlsSettings.KeyBindings  };

        public static readonly int c_pageId = HashUtils.HashString("MP_Settings_Controls"); 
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
            // In game, animations are set to unscaled time so that they are not affected by the
            // game's time scale. This is set before base.Open, so the opening animation already
            // uses it.
            SetAnimUseUnscaledTime(GameStateManager.Instance().InGame);
            base.Open(originatorPage);
            SetPersona();
            SetList();

            BuildList();
            LoadValues();
            SetBackground();
            SetJoypadLayout();


        }

        public override void Close(UiPage causativePage, bool force = false)
        {
            // Going back to the in-game page clears the UI's current player and unpauses the
            // level. A forward move, such as into the key bindings page, keeps both the pause and
            // the player.
            if (m_isTransitionForward == false  &&
                causativePage != null           &&
                causativePage.GetPageId() == MP_Game.c_pageId)
            {
                Engine.UI.EngineUiModule.Instance().CurrentPlayer = null;
                GameStateLevel.Instance().SetGamePaused(false);
            }

            base.Close(causativePage, force);
        }

        public override void GameHandleInput(Player.Persona persona)
        {
            // Passes the UI's current player to the base handler when one is set, and the caller's
            // persona otherwise, matching the persona chosen in SetPersona.
            if (Engine.UI.EngineUiModule.Instance().CurrentPlayer != null)
                base.GameHandleInput(Engine.UI.EngineUiModule.Instance().CurrentPlayer);
            else
                base.GameHandleInput(persona);
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);
            
            // Each frame, checks whether the selected toggle is a key bindings row, so that the
            // action bar offers the keybindings action only on that row.
            UiToggle uiToggle = CurrentSelectable as UiToggle;
            bool keysSelected = false;
            if (uiToggle != null)
            {
                int length = m_uiToggleArray.Length;
                for (int i = 0; i < length; ++i)
                {
                    // The i < m_total test skips toggles beyond the current list, whose index
                    // would fall outside m_settingsList. For example, with the one-entry keyboard
                    // list, only toggle 0 can match.
                    if (uiToggle == m_uiToggleArray[i] &&
                        i < m_total &&
                        m_settingsList[i] == ControlsSettingsProperties.EControlsSettings.KeyBindings)
                    {
                        keysSelected = true;
                        break;
                    }
                }
            }

            if (keysSelected == true)
            {
                SetActions("GoToKeybindings");
            }
            else
            {
                SetActions();
            }
        }

        /// <summary>
        /// Shows either the in-game or the frontend panel, and sets every toggle's animator to
        /// unscaled or normal update to match the time mode chosen in Open. Toggles without an
        /// animator controller are left unchanged.
        /// </summary>
        void SetBackground()
        {
            if (GameStateManager.Instance().InGame == true)
            {
                if (m_panelGame.activeSelf == false)
                    m_panelGame.SetActive(true);
                if (m_panelFrontend.activeSelf == true)
                    m_panelFrontend.SetActive(false);

                int l = m_uiToggleArray.Length;
                for (int i = 0; i < l; ++i)
                {
                    if (m_uiToggleArray[i].animator != null &&
                        m_uiToggleArray[i].animator.runtimeAnimatorController != null)
                        m_uiToggleArray[i].animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                }
            }
            else
            {
                if (m_panelGame.activeSelf == true)
                    m_panelGame.SetActive(false);
                if (m_panelFrontend.activeSelf == false)
                    m_panelFrontend.SetActive(true);

                int l = m_uiToggleArray.Length;
                for (int i = 0; i < l; ++i)
                {
                    if (m_uiToggleArray[i].animator != null &&
                        m_uiToggleArray[i].animator.runtimeAnimatorController != null)
                        m_uiToggleArray[i].animator.updateMode = AnimatorUpdateMode.Normal;
                }
            }
        }

        /// <summary>
        /// Shows the Steam layout image when the persona last used a Steam pad, and the Xbox layout
        /// otherwise. Both show the stored joypad configuration id, and the PS4 layout is hidden in
        /// both cases. Nothing changes when there is no persona.
        /// </summary>
        void SetJoypadLayout()
        {
            if (m_persona != null)
            {
                Player.DAOPlayerOptions optionsDao = m_persona.GetDAO<Player.DAOPlayerOptions>();
                if (m_persona.LastInput != null &&
                    m_persona.LastInput.GetDeviceType() == GameInputModule.eDeviceType.SteamPad)
                {
                    // Set Steam Layout image
                    m_steamLayout.Set(optionsDao.joypadConfigurationID);
                    m_steamLayout._SetActive(true);
                    m_ps4Layout._SetActive(false);
                    m_xboneLayout._SetActive(false);
                }
                else
                {
                    m_xboneLayout.Set(optionsDao.joypadConfigurationID);
                    m_xboneLayout._SetActive(true);
                    m_ps4Layout._SetActive(false);
                    m_steamLayout._SetActive(false);
                }
            }
        }

        void SetPersona()
        {
            // The UI's current player takes precedence over the local lead persona.
            m_persona = Player.PersonaManager.Instance().LocalLeadPersona;
            if (Engine.UI.EngineUiModule.Instance().CurrentPlayer != null)
                m_persona = Engine.UI.EngineUiModule.Instance().CurrentPlayer;
        }

        void SetList()
        {
            // The frontend always gets the full list. In game, a keyboard as last input gives key
            // bindings alone, and any other device gives the pad rows.
            m_settingsList = c_settingsWin;
            if (GameStateManager.Instance().InGame)
            {
                if (m_persona.LastInput.GetDeviceType() == GameInputModule.eDeviceType.Keyboard)
                    m_settingsList = c_settingsWinKeyboard;
                else
                    m_settingsList = c_settingsWinPad;
            }
        }

        void BuildList()
        {
            // Each row's entry is read from the settings asset by casting the setting enum to int,
            // so the asset array must be ordered to match the enum.
            ControlsSettingsProperties prop = GameAssetSystem.GetAsset<ControlsSettingsProperties>();
            // Clearing first keeps entries from a previous open out of the list.
            m_entryList.Clear();
            m_total = m_settingsList.Length;

            for (int i = 0; i < m_total; ++i)
            {
                m_entryList.Add(prop.ControlsSettingsArray[(int)m_settingsList[i]]);
            }

            m_settingsTableHelper.PopulateList(m_uiToggleArray, m_entryList, m_total);
        }

        /// <summary>
        /// Copies stored options into the toggles. Rumble maps true to index 1 and false to 0, and
        /// the joypad configuration id is used directly as the toggle index. Key bindings rows load
        /// nothing here, and nothing happens without a persona.
        /// </summary>
        void LoadValues()
        {
            if (m_persona != null)
            {
                Player.DAOPlayerOptions optionsDao = m_persona.GetDAO<Player.DAOPlayerOptions>();

                for (int i = 0; i < m_total; ++i)
                {
                    switch (m_settingsList[i])
                    {
                        case ControlsSettingsProperties.EControlsSettings.Vibration:
                            if (optionsDao.PadRumbleEnabled == true)
                                m_uiToggleArray[i].CurrentIndex = 1;
                            else
                                m_uiToggleArray[i].CurrentIndex = 0;
                            break;

                        case ControlsSettingsProperties.EControlsSettings.JoypadConfiguration:
                            m_uiToggleArray[i].CurrentIndex = optionsDao.joypadConfigurationID;
                            break;                        
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of LoadValues. It writes toggle indices back into the options and applies them
        /// to the persona at once: the rumble flag, and the mapping id on its input collector. A
        /// cloud save is triggered only when the persona is the local lead persona.
        /// </summary>
        public void SaveValues()
        {
            if (m_persona != null)
            {
                Player.DAOPlayerOptions optionsDao = m_persona.GetDAO<Player.DAOPlayerOptions>();

                for (int i = 0; i < m_total; ++i)
                {
                    switch (m_settingsList[i])
                    {
                        case ControlsSettingsProperties.EControlsSettings.Vibration:
                            optionsDao.PadRumbleEnabled = (m_uiToggleArray[i].CurrentIndex == 1);
                            m_persona.SetPadRumbleEnabled(optionsDao.PadRumbleEnabled);
                            break;

                        case ControlsSettingsProperties.EControlsSettings.JoypadConfiguration:
                            optionsDao.joypadConfigurationID = m_uiToggleArray[i].CurrentIndex;
                            m_persona.InputCollector.SetMappingId(optionsDao.joypadConfigurationID);
                            break;
                    }
                }

                if (m_persona == Player.PersonaManager.Instance().LocalLeadPersona)
                    m_persona.TriggerCloudSave();
            }
        }


        /// <summary>
        /// When the joypad configuration toggle changes, the new index is previewed on all three
        /// layout images, including the ones that are hidden.
        /// </summary>
        [UiActionable()]
        public void OnToggle()
        {
            UiToggle uiToggle = CurrentSelectable as UiToggle;
            if (uiToggle != null)
            {
                int highestIndex = m_uiToggleArray.Length;
                for (int i = 0; i < highestIndex; ++i)
                {
                    if (uiToggle == m_uiToggleArray[i] &&
                        m_settingsList[i] == ControlsSettingsProperties.EControlsSettings.JoypadConfiguration)
                    {
                        int index = m_uiToggleArray[i].CurrentIndex;
                        m_ps4Layout.Set(index);
                        m_steamLayout.Set(index);
                        m_xboneLayout.Set(index);
                    }
                }
            }
        }

        /// <summary>
        /// Pressing a key bindings row moves forward to the keybinds page. Because this is a
        /// forward move, Close keeps the pause and the current player.
        /// </summary>
        [UiActionable()]
        public void OnPressed()
        {
            UiToggle uiToggle = CurrentSelectable as UiToggle;
            if (uiToggle != null)
            {
                int length = m_uiToggleArray.Length;
                for (int i = 0; i < length; ++i)
                {
                    if (uiToggle == m_uiToggleArray[i] &&
                        i < m_total &&
                        m_settingsList[i] == ControlsSettingsProperties.EControlsSettings.KeyBindings)
                    {
                        MenuSystem.Instance().Forward(MP_Settings_Controls_Keybinds.c_pageId);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Saves before going back, so leaving through this action always commits the toggle
        /// values.
        /// </summary>
        [UiActionable()]
        public void OnBack()
        {
            SaveValues();
            MenuSystem.Instance().Back();
        }
    }
}
