/*
 * UI tests that drive menu pages through simulated key presses and frames. Press and Open stand in
 * for a player, and the assertions read page widgets, lead persona DAOs and the active input
 * provider. The key binding tests start from the title and walk through the menus after passing
 * the platform boot check. Options are written to the persona only when a page is left with
 * Escape. Several tests replace asset fields first, so each page builds itself from known data.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.UI;
using Gameplay.Progression;
using Player;
using UI;
using UnityEngine;
using Xunit;
using PlatformID = Player.PlatformID;
using Binding = Engine.ControlsKeybindingsSettingsProperties.KeybindingSetting;

namespace Game.Tests
{
    public class UiTests : PlayerTest
    {
        private static MenuSystem Menus { get { return MenuSystem.Instance(); } }

        private static Persona Lead()
        {
            // Every call creates a lead persona with the keyboard. Later calls to Keyboard() can
            // return a new provider once bindings are stored.
            return Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());
        }

        /// <summary>
        /// Opens the page through the menu system.
        /// </summary>
        private static T Open<T>(int pageId) where T : UiPage
        {
            Menus.Forward(pageId);
            return (T)Menus.GetPageById(pageId);
        }

        /// <summary>
        /// The key goes down for one frame.
        /// </summary>
        private static void Press(params KeyCode[] keys)
        {
            // Each key gets its own frame, so a sequence acts as separate presses in order. An
            // empty call runs no frames.
            foreach (KeyCode key in keys)
            {
                Input.PressKey(key);
                Input.ReleaseKey(key);
                RunFrames(1);
            }
        }

        private class Overlay : OverlayPage
        {
            public int Updates;

            public override int GetPageId()
            {
                // Id 42 is what the test passes to OverlaySystem.Open and IsPageOpen.
                return 42;
            }

            public override void GameUpdate(UiTimeDelta timeDelta)
            {
                // Counts frame updates, so the test can check that a closed overlay stops being
                // updated.
                Updates++;
            }
        }

        private static StringArray Strings(params string[] lines)
        {
            // The array is sized to the input. No lines gives an empty StringArray.
            StringArray array = new StringArray(lines.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                array[i] = lines[i];
            }
            return array;
        }

        [Fact]
        public void CreditsFillTheirRowsScrollAndWrapAndBackReturnsThroughTheHistory()
        {
            Lead();
            // The first element shows its two names raw and joined by a newline. The second has
            // its flag true, so "lng_team" is translated.
            SetField(GameAssetSystem.GetAsset<CreditsProperties>(), "m_creditElements", new[] {
                new CreditsProperties.CreditElement("lng_code", 100f, Strings("Ann", "Bob"), false),
                new CreditsProperties.CreditElement("lng_art", 60f, Strings("lng_team"), true) });
            Localisation.SetTranslation("lng_team", "Art team");
            // The controls page is opened first so that Escape on the credits page has a page to
            // return to in the history.
            MP_Settings_Controls controls = Open<MP_Settings_Controls>(MP_Settings_Controls.c_pageId);
            MP_Settings_Credits credits = Open<MP_Settings_Credits>(MP_Settings_Credits.c_pageId);
            credits.m_scrollspeed = 100f;
            Assert.Equal("Ann\nBob", credits.m_bodyArray[0].text);
            Assert.Equal("Art team", credits.m_bodyArray[1].text);

            // After seven frames at this scroll speed, the four title rows have wrapped to the
            // order and heights asserted below.
            RunFrames(7);
            string[] titles = Enumerable.Range(0, 4).Select(i => credits.m_titleArray[i].rawText).ToArray();
            float[] heights = Enumerable.Range(0, 4).Select(i => credits.m_titleArray[i].rectTransform.localPosition.y).ToArray();
            Assert.Equal(new[] { "lng_code", "lng_art", "lng_art", "lng_code" }, titles);
            Assert.Equal(new[] { 140f, 200f, 140f, 80f }, heights);

            Press(KeyCode.Escape);
            // An extra frame lets the credits page finish closing, so it is inactive and the
            // controls page is fully on.
            RunFrames(1);
            Assert.Same(controls, Menus.ActivePage);
            Assert.False(credits.gameObject.activeSelf);
            Assert.Equal(UiPage.EState.eState_On, controls.State);
        }

        [Fact]
        public void OverlaysOpenUpdateAndGoWhenClosedDirectly()
        {
            Overlay overlay = new GameObject("overlay").AddComponent<Overlay>();
            OverlaySystem overlays = OverlaySystem.Instance();
            overlays.AddPage(overlay);
            overlays.Open(42);
            // The overlay is updated on both frames it is open, and on no frame after it closes.
            RunFrames(2);
            Assert.True(overlays.IsPageOpen(42) && overlay.gameObject.activeSelf);
            overlay.Close(null);
            RunFrames(1);
            Assert.False(overlays.IsPageOpen(42) || overlay.gameObject.activeSelf);
            Assert.Equal(2, overlay.Updates);
        }

        [Fact]
        public void ProfileShowsTheLevelProgressEliteBadgesAndNewTitles()
        {
            ProgressionProperties progression = GameAssetSystem.GetAsset<ProgressionProperties>();
            // Level 2 spans 100 to 300 XP here, so 150 XP is 50 of 200. That gives the 0.25 the
            // wheel is expected to show.
            SetField(progression, "m_levelXp", new[] { 0, 100, 300 });
            progression.Unlocks.Add(new Progression.UnlockDescription("car", Progression.Shared.ERewardType.Vehicle));
            progression.Unlocks.Add(new Progression.UnlockDescription("title", Progression.Shared.ERewardType.PlayerTitle));
            // Division 1 is the last of the two divisions, and the page shows it as the current
            // elite rank.
            SetField(GameAssetSystem.GetAsset<DivisionProperties>(), "m_divisions", Strings("lng_bronze", "lng_elite"));
            Persona lead = Lead();
            lead.GetDAO<DAOPlayerProgression>().Level = 2;
            lead.GetDAO<DAOPlayerProgression>().XP = 150;
            lead.GetDAO<DAOPlayerSeason>().Division = 1;
            // New unlocks not yet seen turn on the notification on the player info button.
            lead.GetDAO<DAOPlayerUnlocks>().NewUnlocks.AddRange(new[] { "car", "title" });

            MP_Player_Profile page = Open<MP_Player_Profile>(MP_Player_Profile.c_pageId);
            Assert.Equal(0.25f, page.m_XPPercentageWheel.fillAmount);
            Assert.Equal("2", page.m_levelIndicator.m_levelText.text);
            Assert.True(page.m_currentEliteRank.activeSelf);
            Assert.False(page.m_highestEliteRank.activeSelf);
            Assert.True(page.m_buttonPlayerInfo.m_notification.activeSelf);
        }

        [Fact]
        public void ControlSettingsShowTheOptionsSwitchActionsByRowAndSaveOnBack()
        {
            Persona lead = Lead();
            DAOPlayerOptions options = lead.GetDAO<DAOPlayerOptions>();
            // Layout 2 is expected to select the xbone layout id 2 and hide the steam layout.
            options.joypadConfigurationID = 2;
            // Credits goes into the history, so Escape from the controls page returns there.
            Open<MP_Settings_Credits>(MP_Settings_Credits.c_pageId);
            MP_Settings_Controls page = Open<MP_Settings_Controls>(MP_Settings_Controls.c_pageId);
            UiToggle vibration = page.m_uiToggleArray[0], layout = page.m_uiToggleArray[1];
            Assert.Equal("lng_on", vibration.m_value.text);
            Assert.Equal(2, page.m_xboneLayout.LayoutId);
            Assert.False(page.m_steamLayout.gameObject.activeSelf);

            // Two rows down is the key bindings row, which switches the page's actions to
            // GoToKeybindings.
            Press(KeyCode.DownArrow, KeyCode.DownArrow);
            Assert.Equal("GoToKeybindings", page.CurrentActions.m_name);
            Press(KeyCode.Return);
            Assert.Equal(MP_Settings_Controls_Keybinds.c_pageId, Menus.ActivePage.GetPageId());

            Menus.Back();
            // Back up to the vibration row: one step right turns it off. Then one row down: one
            // step right moves the layout from 2 to index 0.
            Press(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow);
            Assert.Equal("lng_off", vibration.m_value.text);
            Assert.Equal(0, layout.CurrentIndex);
            Assert.Equal(0, page.m_steamLayout.LayoutId);
            // Leaving the key bindings row restores the page's default actions.
            Assert.Equal(UiPage.c_defaultActions, page.CurrentActions.m_name);
            // Escape writes the toggles to the lead's options and its input mapping id, then goes
            // back.
            Press(KeyCode.Escape);
            Assert.False(options.PadRumbleEnabled);
            Assert.Equal(0, options.joypadConfigurationID);
            Assert.Equal(0, lead.InputCollector.MappingId);
            Assert.Equal(MP_Settings_Credits.c_pageId, Menus.ActivePage.GetPageId());
        }

        /// <summary>
        /// From the title: start, then Home's Settings and its Key bindings row.
        /// </summary>
        private static MP_Settings_Controls_Keybinds KeyBindingsFromTheTitle()
        {
            // A free port gives online services an address that no other test is holding.
            OnlineServices.ServiceURLs.Port = FreePort();
            // Marking a platform launch lets BootCheck pass, so Return on the title reaches Home.
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            Assert.True(Steam.SteamModule.BootCheck());
            Press(KeyCode.Return);
            // Pump runs frames until Home is active, since the boot path takes an unknown number
            // of frames.
            Pump(() => Menus.ActivePage is MP_Home);
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
            return Assert.IsType<MP_Settings_Controls_Keybinds>(Menus.ActivePage);
        }

        [Fact]
        public void UpReboundFromTheTitlesSettingsToZIsTheKeyOfTheStickUp()
        {
            MP_Settings_Controls_Keybinds page = KeyBindingsFromTheTitle();
            // The first row is "up", bound by default to the up arrow key.
            Assert.Equal(new[] { "lng_keybind_up", "UpArrow" }, new[] { page.m_uiListDescription.ListEntries[0].m_label.text, page.m_uiListDescription.ListEntries[0].m_value.text });
            // Return starts reading a key, Z becomes the new binding, and Escape leaves the page
            // and stores it.
            Press(KeyCode.Return, KeyCode.Z, KeyCode.Escape);

            Input.PressKey(KeyCode.Z);
            // After the rebind Z drives the left stick's Y axis to 1, and the up arrow drives it
            // no more.
            Assert.Equal(1f, Keyboard().GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y));
            Input.ReleaseKey(KeyCode.Z);
            Input.PressKey(KeyCode.UpArrow);
            Assert.Equal(0f, Keyboard().GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y));
        }

        [Fact]
        public void AKeyTakenFromARowScrolledOutOfViewLeavesThatRowUnbound()
        {
            // Seven rows bound to 'T' through 'Z' ('T' + 6 is 'Z'), so Z already belongs to the
            // last row.
            SetField(GameAssetSystem.GetAsset<ControlsKeybindingsSettingsProperties>(), "m_keybindings", Enumerable.Range(0, 7).Select(i => new Binding("lng_" + i, 'T' + i)).ToList());
            KeyBindingsFromTheTitle();
            // Binding Z to row 0 takes it from that last row and leaves the row unbound, so Escape
            // raises the unbound-row popup.
            Press(KeyCode.Return, KeyCode.Z, KeyCode.Escape);
            Assert.True(PopupSystem.Instance().IsPopupOpenOrQueued(PopupSystem.Instance().VideoSettingsNulledTrigger));
        }

        [Fact]
        public void AnArenaLobbyWithoutTeamsIndicatorGoesBackOnceTheGameLobbyHasGone()
        {
            Lead();
            MP_Settings_Controls controls = Open<MP_Settings_Controls>(MP_Settings_Controls.c_pageId);
            ((MP_LobbyArena)Menus.GetPageById(MP_LobbyArena.c_pageId)).m_teamsIndicator = null;
            Open<MP_LobbyArena>(MP_LobbyArena.c_pageId);
            // Only the lead exists and no game lobby was activated, so within two frames the page
            // returns to controls.
            RunFrames(2);
            Assert.Same(controls, Menus.ActivePage);
        }

        [Fact]
        public void KeyBindingsRebindClearClashesRefuseUnboundRowsStoreANewKeyboardAndReset()
        {
            SetField(GameAssetSystem.GetAsset<ControlsKeybindingsSettingsProperties>(), "m_keybindings",
                new List<Binding> { new Binding("lng_accelerate", 'W'), new Binding("lng_brake", 'S'), new Binding("lng_boost", 162) });
            Persona lead = Lead();
            KeyboardWin old = Keyboard();
            Open<MP_Settings_Controls>(MP_Settings_Controls.c_pageId);
            MP_Settings_Controls_Keybinds page = Open<MP_Settings_Controls_Keybinds>(MP_Settings_Controls_Keybinds.c_pageId);
            UiListEntry[] rows = page.m_uiListDescription.ListEntries;
            Assert.Equal(new[] { "W", "S", "LeftControl", "" }, rows.Take(4).Select(r => r.m_value.text));

            // Return starts reading a key for row 0 and blanks its text while it waits.
            Press(KeyCode.Return);
            Assert.Equal("during_read", page.CurrentActions.m_name);
            Assert.Equal("", rows[0].m_value.text);
            // RightControl clashes with row 2's LeftControl, so row 2 is cleared as row 0 takes
            // the new key.
            Press(KeyCode.RightControl);
            Assert.Equal(new[] { "RightControl", "S", "" }, rows.Take(3).Select(r => r.m_value.text));

            // Escape is refused while a row is unbound and queues the unbound-row popup instead.
            Press(KeyCode.Escape);
            Assert.True(PopupSystem.Instance().IsPopupOpenOrQueued(PopupSystem.Instance().VideoSettingsNulledTrigger));
            // Return closes the popup, two downs reach row 2, Return starts a read, and the up
            // arrow becomes its key.
            Press(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.UpArrow);
            Assert.False(PopupSystem.Instance().IsPopupOpenOrQueued());
            Assert.Equal(new[] { "RightControl", "S", "UpArrow" }, rows.Take(3).Select(r => r.m_value.text));

            Press(KeyCode.Escape);
            // Storing the bindings builds a new keyboard provider. It replaces the old one on the
            // lead and among the connected providers.
            KeyboardWin stored = Keyboard();
            Assert.NotSame(old, stored);
            Assert.Contains(stored, GameInputModule.Instance().ConnectedInputProviders);
            Assert.True(lead.HasInputProvider(stored) && !lead.HasInputProvider(old));
            // The stored codes line up with the rows shown: RightControl, S and UpArrow.
            Assert.Equal(new[] { 163, 'S', 38 }, lead.GetDAO<DAOPlayerOptions>().CustomKeyBindings);
            Assert.Equal(163, stored.GetKeyForAction(0));

            // Reset brings back the asset's default keys on the page.
            page.InvokeAction("OnResetAction");
            Assert.Equal(new[] { "W", "S", "LeftControl" }, rows.Take(3).Select(r => r.m_value.text));
        }
    }
}
