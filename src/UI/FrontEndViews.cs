using Engine.UI;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The views of the front-end pages, in place of their prefabs: each page in its plainest
    /// working form (see UiViewBuilder), with the action sets and widget handlers its prefab bound
    /// by name, handed to the menu system.
    /// </summary>
    public static class FrontEndViews
    {
        /// <summary>
        /// The number of credit rows that scroll.
        /// </summary>
        private const int c_creditRows = 4;

        /// <summary>
        /// The number of key binding rows on screen.
        /// </summary>
        private const int c_keyRows = 6;

        public static void Build(Transform parent)
        {
            MenuSystem menus = MenuSystem.Instance();

            MP_Settings_Credits credits = UiViewBuilder.CreatePage<MP_Settings_Credits>(parent, "m_titleArray", c_creditRows, "m_bodyArray", c_creditRows);
            credits.m_scrollspeed = 1.0f;
            credits.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(credits);

            MP_Player_Profile profile = UiViewBuilder.CreatePage<MP_Player_Profile>(parent);
            profile.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(profile);

            // Three option rows: all the control settings of the front end.
            MP_Settings_Controls controls = UiViewBuilder.CreatePage<MP_Settings_Controls>(parent, "m_uiToggleArray", 3);
            for (int i = 0; i < controls.m_uiToggleArray.Length; ++i)
            {
                controls.m_uiToggleArray[i].m_actionName = "OnToggle";
            }
            controls.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            controls.m_actionSets.Add(new UiActionSet("GoToKeybindings", Action(UiInput.EInputType.A, "OnPressed", "lng_select"), Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            menus.AddPage(controls);

            MP_Settings_Controls_Keybinds keys = UiViewBuilder.CreatePage<MP_Settings_Controls_Keybinds>(parent, "m_listEntries", c_keyRows);
            keys.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Action(UiInput.EInputType.A, "OnSelect", "lng_select"), Action(UiInput.EInputType.Y, "OnResetAction", "lng_reset"), Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            keys.m_actionSets.Add(new UiActionSet("during_read", Action(UiInput.EInputType.B, "OnKeybindingCancelled", "lng_cancel")));
            menus.AddPage(keys);

            // The vehicle selection overlay: a tile per vehicle the game loads (at most six), the
            // markers and pills of its three layouts, and per-player cursors on each tile.
            Gameplay.VehicleLoaderModule vehicles = Gameplay.VehicleLoaderModule.Instance();
            int tiles = Mathf.Min(vehicles.GetVehicleCount(), (int)OP_CarSelect.EConstants.MaxVehicles);
            OP_CarSelect carSelect = UiViewBuilder.CreatePage<OP_CarSelect>(parent, "m_positionsOneCar", 1, "m_readyOneCar", 1, "m_loadingOneCar", 1,
                "m_positionsFourCars", 4, "m_readyFourCars", 4, "m_loadingFourCars", 4, "m_positionsSixCars", 6, "m_readySixCars", 6, "m_loadingSixCars", 6,
                "m_playerPills", 6, "m_playerReady", 6, "m_playerLoading", 6, "m_vehicleButtons", tiles, "m_playerCursors", 4, "m_playerLocked", 4);
            for (int i = 0; i < tiles; ++i)
            {
                carSelect.m_vehicleButtons[i].m_vehicleProperties = vehicles.GetVehicleProperties(i);
                carSelect.m_vehicleButtons[i].m_actionName = "OnSelect";
            }
            UiActionSet.Action help = Action(UiInput.EInputType.Y, "OnAbilitiesHelp", "lng_abilities");
            carSelect.m_actionSets.Add(new UiActionSet("solo_racing", Action(UiInput.EInputType.A, "OnSelect", "lng_select"), Action(UiInput.EInputType.B, "OnBack", "lng_back"), help));
            carSelect.m_actionSets.Add(new UiActionSet("solo_unselected", Action(UiInput.EInputType.A, "OnSelect", "lng_select"), help));
            carSelect.m_actionSets.Add(new UiActionSet("solo_selected", Action(UiInput.EInputType.B, "OnCancel", "lng_cancel")));
            carSelect.m_actionSets.Add(new UiActionSet("solo_battle_unselected", Action(UiInput.EInputType.A, "OnSelect", "lng_select"), help));
            carSelect.m_actionSets.Add(new UiActionSet("solo_battle_selected", Action(UiInput.EInputType.B, "OnCancel", "lng_cancel"), help));
            carSelect.m_actionSets.Add(new UiActionSet("local_before_selection", Action(UiInput.EInputType.A, "OnSelect", "lng_select")));
            carSelect.m_actionSets.Add(new UiActionSet("local", Action(UiInput.EInputType.B, "OnCancel", "lng_cancel")));
            carSelect.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions));
            OverlaySystem.Instance().AddPage(carSelect);
        }

        private static UiActionSet.Action Action(UiInput.EInputType input, string handler, string promptKey)
        {
            return new UiActionSet.Action(input, handler, promptKey);
        }

        private static UiActionSet.Action Back()
        {
            return Action(UiInput.EInputType.B, "OnMenuBack", "lng_back");
        }
    }
}
