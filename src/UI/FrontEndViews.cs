/*
 * Builds every front-end page in code. Each page comes from UiViewBuilder.CreatePage and gets its
 * array rows, its widget handler names and its action sets. It is then added to MenuSystem or, for
 * the spinner and vehicle selection, to OverlaySystem. The two private helpers only shorten Action
 * construction, with Back giving the common binding of B to OnMenuBack. Handler and action-set
 * names are plain strings, so the compiler never checks them against the pages' methods. All pages
 * are added before the menu is forwarded to the title.
 */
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

        /// <summary>
        /// Reads the MenuSystem, OverlaySystem, VehicleLoaderModule and TutorialModule instances
        /// while it runs, so all of them need to be reachable at that point.
        /// </summary>
        public static void Build(Transform parent)
        {
            MenuSystem menus = MenuSystem.Instance();

            // Each name-and-count pair after parent names an array field of the page and the
            // number of rows it gets. Both credit arrays get c_creditRows, so they have the same
            // length.
            MP_Settings_Credits credits = UiViewBuilder.CreatePage<MP_Settings_Credits>(parent, "m_titleArray", c_creditRows, "m_bodyArray", c_creditRows);
            credits.m_scrollspeed = 1.0f;
            credits.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(credits);

            MP_Player_Profile profile = UiViewBuilder.CreatePage<MP_Player_Profile>(parent);
            profile.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(profile);

            // Ten rows: the top of the elite leaderboard.
            MP_Rankings_Your_Rank rankings = UiViewBuilder.CreatePage<MP_Rankings_Your_Rank>(parent, "m_eliteRows", 10);
            rankings.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(rankings);

            // Three option rows: all the control settings of the front end.
            MP_Settings_Controls controls = UiViewBuilder.CreatePage<MP_Settings_Controls>(parent, "m_uiToggleArray", 3);
            // The loop runs over as many rows as CreatePage made, so it follows the count of 3
            // above.
            for (int i = 0; i < controls.m_uiToggleArray.Length; ++i)
            {
                controls.m_uiToggleArray[i].m_actionName = "OnToggle";
            }
            // On this page B goes to the page's own OnBack, not the shared Back() binding. The
            // GoToKeybindings set also maps A to OnPressed.
            controls.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            controls.m_actionSets.Add(new UiActionSet("GoToKeybindings", Action(UiInput.EInputType.A, "OnPressed", "lng_select"), Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            menus.AddPage(controls);

            MP_Settings_Controls_Keybinds keys = UiViewBuilder.CreatePage<MP_Settings_Controls_Keybinds>(parent, "m_listEntries", c_keyRows);
            keys.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Action(UiInput.EInputType.A, "OnSelect", "lng_select"), Action(UiInput.EInputType.Y, "OnResetAction", "lng_reset"), Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            // The during_read set binds only B, to OnKeybindingCancelled.
            keys.m_actionSets.Add(new UiActionSet("during_read", Action(UiInput.EInputType.B, "OnKeybindingCancelled", "lng_cancel")));
            menus.AddPage(keys);

            // MP_Game gets no rows and no action sets here.
            menus.AddPage(UiViewBuilder.CreatePage<MP_Game>(parent));

            // Tables of six rows: the players of the largest online match.
            MP_Loading loading = UiViewBuilder.CreatePage<MP_Loading>(parent, "m_rows", 6);
            menus.AddPage(loading);

            MP_LobbyArena arena = UiViewBuilder.CreatePage<MP_LobbyArena>(parent, "m_rows", 6);
            // Four choices each, appended in ascending order.
            arena.m_timeLimitValues.AddRange(new[] { 60, 120, 180, 300 });
            arena.m_fragLimitValues.AddRange(new[] { 5, 10, 15, 20 });
            // All four setting toggles share the one handler name OnSettingChanged.
            foreach (UiToggle toggle in new[] { arena.m_levelToggle, arena.m_lapCountToggle, arena.m_timeLimitToggle, arena.m_fragLimitToggle })
            {
                toggle.m_actionName = "OnSettingChanged";
            }
            arena.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            menus.AddPage(arena);

            // The front-end flow: the title, Home and the play menu, with the spinner overlay.
            MP_PressStart pressStart = UiViewBuilder.CreatePage<MP_PressStart>(parent);
            menus.AddPage(pressStart);

            MP_Home home = UiViewBuilder.CreatePage<MP_Home>(parent);
            home.m_buttonPlay.m_actionName = "OnPlayPressed";
            home.m_buttonRankings.m_actionName = "OnRankingsPressed";
            // These two buttons get a page id to forward to rather than an action name, and both
            // of those pages are added above.
            home.m_buttonPlayerInfo.m_forwardPageId = MP_Player_Profile.c_pageId;
            home.m_buttonSettings.m_forwardPageId = MP_Settings_Controls.c_pageId;
            home.m_buttonQuit.m_actionName = "OnQuitPressed";
            home.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Action(UiInput.EInputType.B, "OnBackPressed", "lng_back")));
            // The offline set adds Y for OnSignIn next to the same B binding the default set has.
            home.m_actionSets.Add(new UiActionSet("offline", Action(UiInput.EInputType.Y, "OnSignIn", "lng_connect"), Action(UiInput.EInputType.B, "OnBackPressed", "lng_back")));
            menus.AddPage(home);

            MP_Play play = UiViewBuilder.CreatePage<MP_Play>(parent);
            // The OK button calls StartTutorial directly. The delegate is bound to the
            // TutorialModule instance read at this moment, so that module has to exist when Build
            // runs.
            play.m_popupTriggerTutorial = new PopupTrigger("lng_popup_tutorial_title", "lng_popup_tutorial_body");
            play.m_popupTriggerTutorial.m_buttons.Add(new PopupTrigger.Button("lng_ok", UiInput.EInputType.A, string.Empty) { m_callback = Tutorials.TutorialModule.Instance().StartTutorial });
            // Each tile needs its requirement; the quick and ranked tiles play a random match and
            // their sub-buttons race, battle and elimination; the other tiles have no sub-buttons.
            UiButtonEvent[] tiles = { play.m_buttonSpecialEvent, play.m_buttonQuickPlay, play.m_buttonRankedPlay, play.m_buttonSkirmish };
            // requirements and prefixes are indexed in step with tiles, and playlists in step with
            // the sub-button order race, battle, elimination, so reordering one array means
            // reordering its partner.
            UiButtonEvent.ERequirement[] requirements = { UiButtonEvent.ERequirement.Event, UiButtonEvent.ERequirement.Online, UiButtonEvent.ERequirement.Season, UiButtonEvent.ERequirement.None };
            string[] prefixes = { null, "OnQuick", "OnRanked", null };
            string[] playlists = { "Race", "Battle", "Elimination" };
            // For t = 1 the quick tile gets the Online requirement and the names OnQuickRace,
            // OnQuickBattle, OnQuickElimination and OnQuickRandom. For t = 0 and t = 3 the null
            // prefix hides all three sub-buttons and leaves the tile's action name as it was.
            for (int t = 0; t < tiles.Length; ++t)
            {
                tiles[t].m_requirement = requirements[t];
                UiButton[] subButtons = { tiles[t].m_buttonRace, tiles[t].m_buttonBattle, tiles[t].m_buttonElimination };
                for (int i = 0; i < subButtons.Length; ++i)
                {
                    if (prefixes[t] != null)
                    {
                        subButtons[i].m_actionName = prefixes[t] + playlists[i];
                    }
                    else
                    {
                        subButtons[i].gameObject.SetActive(false);
                    }
                }
                if (prefixes[t] != null)
                {
                    tiles[t].m_actionName = prefixes[t] + "Random";
                }
            }
            // The skirmish tile's prefix is null, so its action name is set here, after the loop.
            play.m_buttonSkirmish.m_actionName = "OnSkirmish";
            play.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Back()));
            // Back() builds a new Action on each call, so these sets share no Action instance.
            play.m_actionSets.Add(new UiActionSet("offline", Action(UiInput.EInputType.Y, "OnSignIn", "lng_connect"), Back()));
            menus.AddPage(play);

            // Local play: a row per local player.
            MP_Local_Play_Sign_In localSignIn = UiViewBuilder.CreatePage<MP_Local_Play_Sign_In>(parent, "m_rows", 4);
            // A launches through OnLaunch, and B uses OnBack rather than the shared Back().
            localSignIn.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions, Action(UiInput.EInputType.A, "OnLaunch", "lng_start"), Action(UiInput.EInputType.B, "OnBack", "lng_back")));
            menus.AddPage(localSignIn);

            OverlaySystem.Instance().AddPage(UiViewBuilder.CreatePage<OP_Spinner>(parent));

            // The vehicle selection overlay: a tile per vehicle the game loads (at most six), the
            // markers and pills of its three layouts, and per-player cursors on each tile.
            Gameplay.VehicleLoaderModule vehicles = Gameplay.VehicleLoaderModule.Instance();
            // Caps the tile count at the overlay's MaxVehicles value. With three vehicles loaded,
            // three buttons are made and the loop below fills indices 0 to 2; with none loaded,
            // the loop does nothing.
            int vehicleTiles = Mathf.Min(vehicles.GetVehicleCount(), (int)OP_CarSelect.EConstants.MaxVehicles);
            // Every count here is fixed except m_vehicleButtons: one, four and six entries for the
            // three layouts' positions, ready and loading markers, six player pills with their
            // ready and loading marks, and four cursors and locks.
            OP_CarSelect carSelect = UiViewBuilder.CreatePage<OP_CarSelect>(parent, "m_positionsOneCar", 1, "m_readyOneCar", 1, "m_loadingOneCar", 1,
                "m_positionsFourCars", 4, "m_readyFourCars", 4, "m_loadingFourCars", 4, "m_positionsSixCars", 6, "m_readySixCars", 6, "m_loadingSixCars", 6,
                "m_playerPills", 6, "m_playerReady", 6, "m_playerLoading", 6, "m_vehicleButtons", vehicleTiles, "m_playerCursors", 4, "m_playerLocked", 4);
            for (int i = 0; i < vehicleTiles; ++i)
            {
                // Button i shows vehicle i, so the tile order follows the loader's vehicle order.
                carSelect.m_vehicleButtons[i].m_vehicleProperties = vehicles.GetVehicleProperties(i);
                carSelect.m_vehicleButtons[i].m_actionName = "OnSelect";
            }
            // This one Action instance is shared by four of the sets below.
            UiActionSet.Action help = Action(UiInput.EInputType.Y, "OnAbilitiesHelp", "lng_abilities");
            carSelect.m_actionSets.Add(new UiActionSet("solo_racing", Action(UiInput.EInputType.A, "OnSelect", "lng_select"), Action(UiInput.EInputType.B, "OnBack", "lng_back"), help));
            carSelect.m_actionSets.Add(new UiActionSet("solo_unselected", Action(UiInput.EInputType.A, "OnSelect", "lng_select"), help));
            carSelect.m_actionSets.Add(new UiActionSet("solo_selected", Action(UiInput.EInputType.B, "OnCancel", "lng_cancel")));
            carSelect.m_actionSets.Add(new UiActionSet("solo_battle_unselected", Action(UiInput.EInputType.A, "OnSelect", "lng_select"), help));
            carSelect.m_actionSets.Add(new UiActionSet("solo_battle_selected", Action(UiInput.EInputType.B, "OnCancel", "lng_cancel"), help));
            carSelect.m_actionSets.Add(new UiActionSet("local_before_selection", Action(UiInput.EInputType.A, "OnSelect", "lng_select")));
            carSelect.m_actionSets.Add(new UiActionSet("local", Action(UiInput.EInputType.B, "OnCancel", "lng_cancel")));
            // The default set is given no actions at all.
            carSelect.m_actionSets.Add(new UiActionSet(UiPage.c_defaultActions));
            OverlaySystem.Instance().AddPage(carSelect);

            // The front end opens on the title.
            menus.Forward(MP_PressStart.c_pageId);
        }

        /// <summary>
        /// Wraps the UiActionSet.Action constructor so the long lines in Build stay short; the
        /// arguments pass through unchanged.
        /// </summary>
        private static UiActionSet.Action Action(UiInput.EInputType input, string handler, string promptKey)
        {
            return new UiActionSet.Action(input, handler, promptKey);
        }

        private static UiActionSet.Action Back()
        {
            // The common back binding: B runs OnMenuBack with the lng_back prompt, as a new Action
            // on every call.
            return Action(UiInput.EInputType.B, "OnMenuBack", "lng_back");
        }
    }
}
