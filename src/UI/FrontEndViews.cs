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

            // Tables of six rows: the players of the largest online match.
            MP_Loading loading = UiViewBuilder.CreatePage<MP_Loading>(parent, "m_rows", 6);
            menus.AddPage(loading);

            MP_LobbyArena arena = UiViewBuilder.CreatePage<MP_LobbyArena>(parent, "m_rows", 6);
            arena.m_timeLimitValues.AddRange(new[] { 60, 120, 180, 300 });
            arena.m_fragLimitValues.AddRange(new[] { 5, 10, 15, 20 });
            foreach (UiToggle toggle in new[] { arena.m_levelToggle, arena.m_lapCountToggle, arena.m_timeLimitToggle, arena.m_fragLimitToggle })
            {
                toggle.m_actionName = "OnSettingChanged";
            }
            arena.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(arena);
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
