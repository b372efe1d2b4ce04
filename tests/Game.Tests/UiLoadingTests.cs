/*
 * Tests for the multiplayer loading page and the arena lobby page, driven through the menu system
 * singletons. The constructor writes one shared level list, a one-byte loading image and a
 * three-member game lobby. Each test then sets the shared LevelLoadingContext through Setup before
 * it opens a page, because the pages read the context when they are forwarded to. Table contents
 * are checked through Shown, which keeps only the active rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using Engine.Audio;
using Engine.UI;
using Gameplay;
using Gameplay.Progression;
using OnlineServices.Contracts;
using Player;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    /// <summary>
    /// A track and two arenas (one hidden); the lead (team A) and two AI players (A, B) in the game lobby.
    /// </summary>
    public class UiLoadingTests : PlayerTest
    {
        /// <summary>
        /// Each access returns the same singleton, so values set by one test step stay in place for
        /// the next page open.
        /// </summary>
        private static LevelLoadingContext Context { get { return LevelLoadingContext.Instance(); } }
        private static MenuSystem Menus { get { return MenuSystem.Instance(); } }
        private readonly Persona m_lead;
        private readonly string m_image;

        public UiLoadingTests()
        {
            // The save folder must exist before the image file is written into it.
            Directory.CreateDirectory(SaveFolder);
            m_image = Path.Combine(SaveFolder, "arena1.png");
            // Only the file's presence and name matter here: the streamed sprite later takes the
            // name "arena1" from it.
            File.WriteAllBytes(m_image, new byte[] { 1 });
            // Replaces the asset's level list. Arena2 is the only arena with m_availableInUi
            // false, so the arena lists in the UI are Arena1 then Arena3.
            SetField(GameAssetSystem.GetAsset<LevelListProperties>(), "m_levels", new List<LevelPropertiesBase>
            {
                Level("Track1", ELevelType.Track, true), Level("Arena1", ELevelType.Arena, true), Level("Arena2", ELevelType.Arena, false), Level("Arena3", ELevelType.Arena, true),
            });
            // The lead takes lobby array index 0; the two NPCs added below take indexes 1 and 2.
            m_lead = Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());
            Personas.GameLobby.ActivateLobby(null, 0, false);
            // Only NPC 1 is moved to team B. Later assertions show P0 and P2 on team A, so the
            // lead and NPC 2 end up there by default.
            Personas.GameLobby.AddNPC(1).GetDAO<DAOLobby>().TeamChoice = TeamManager.TeamID.TeamB;
            Personas.GameLobby.AddNPC(2);
            for (int i = 0; i < 3; i++)
            {
                // Fixed short names let the table assertions compare plain strings "P0" to "P2".
                Personas.GameLobby.GetMemberByArrayIndex(i).GetDAO<DAOLobby>().m_truncatedName = "P" + i;
            }
        }

        private LevelProperties Level(string name, ELevelType type, bool inUi)
        {
            // Every level points at the same image file, so any level can stream the "arena1"
            // sprite.
            LevelProperties level = Asset<LevelProperties>("m_levelType", type, "m_availableInUi", inUi, "m_loadingImagePath", Set(new AssetPath(), "m_path", m_image));
            level.name = name;
            return level;
        }

        /// <summary>
        /// The level defaults to Arena1, which is visible in the UI.
        /// </summary>
        private static void Setup(ELobbyType lobby, EGameMode mode, bool toLevel, string level = "Arena1")
        {
            Context.LobbyType = lobby;
            Context.GameMode = mode;
            Context.LoadingToLevel = toLevel;
            Context.LevelName = level;
        }

        private static MP_Loading OpenLoading()
        {
            Menus.Forward(MP_Loading.c_pageId);
            return (MP_Loading)Menus.GetPageById(MP_Loading.c_pageId);
        }

        private static string[] Shown(TableOfPlayers table)
        {
            // Hidden rows stay in m_rows, so filtering on activeSelf yields exactly the players
            // the table displays.
            return table.m_rows.Where(row => row.gameObject.activeSelf).Select(row => row.text).ToArray();
        }

        private static HintArray Hints(string flag, params string[] hints)
        {
            // Sets the named mode flag and m_general to true on the array. This is how the hint
            // test gives each array its own lobby type.
            return Set(new HintArray(), "m_hints", hints, flag, true, "m_general", true);
        }

        [Fact]
        public void ARankedTeamLoadShowsTheLevelModeTeamsAndStreamedImageAndSavesTheLead()
        {
            Setup(ELobbyType.Ranked, EGameMode.CaptureTheFlag, true);
            // The page is fetched before it is forwarded so that its default background can be set
            // before the open.
            MP_Loading page = (MP_Loading)Menus.GetPageById(MP_Loading.c_pageId);
            page.m_defaultBackground = new Sprite { name = "default" };
            int saves = m_lead.GetDAO<DAOPlayerStats>().NumberOfSaves;
            OpenLoading();

            // A ranked load into a level hides the VOIP info; the event test below shows it when
            // loading to the frontend.
            Assert.False(page.ShowVoipInfo);
            Assert.True(page.m_loadToGame.activeSelf && !page.m_loadToFrontend.activeSelf);
            Assert.Equal(new[] { "lng_Arena1", "lng_arena" }, new[] { page.m_textLevel.rawText, page.m_textLevelType.rawText });
            Assert.True(page.m_textGameModeItem.activeSelf && !page.m_eventPanel.activeSelf && page.m_textGameModeText1.gameObject.activeSelf);
            // Capture the flag is a team mode, so players split by TeamChoice: P0 and P2 go to
            // team A, and P1 goes to team B.
            Assert.Equal(new[] { "P0", "P2" }, Shown(page.m_tableTeamA));
            Assert.Equal(new[] { "P1" }, Shown(page.m_tableTeamB));
            Assert.False(page.m_tableRace.gameObject.activeSelf || page.m_tableElimination.gameObject.activeSelf);
            // The image is still streaming on the first open, so the default background stands in
            // for it.
            Assert.Equal("default", page.m_imageLevel.sprite.name);
            // Opening the page saves the lead's stats exactly once.
            Assert.Equal(saves + 1, m_lead.GetDAO<DAOPlayerStats>().NumberOfSaves);

            // One frame lets the image request finish, so the next open shows the streamed sprite.
            RunFrames(1);
            Setup(ELobbyType.Ranked, EGameMode.Race, true);
            OpenLoading();
            Assert.Equal("arena1", page.m_imageLevel.sprite.name);
            // Race is not a team mode, so all three players appear in the race table and the team
            // tables are hidden.
            Assert.Equal(new[] { "P0", "P1", "P2" }, Shown(page.m_tableRace));
            Assert.False(page.m_tableTeamA.gameObject.activeSelf);
        }

        [Fact]
        public void AnEventLoadShowsTheCurrentEventInPlaceOfTheModeAndOtherLobbiesShowNoTables()
        {
            Localisation.SetTranslation("lng_event_title", "Demolition Week");
            // The current event sits on a shared singleton, so it is cleared again straight after
            // the page has read it.
            ProgressionSystem.Instance().ConfigurationData.CurrentEvent.CurrentEvent = new Event { TitleLocString = "lng_event_title", DescriptionLocString = "lng_event_text" };
            Setup(ELobbyType.Event, EGameMode.Elimination, false);
            MP_Loading page = OpenLoading();
            ProgressionSystem.Instance().ConfigurationData.CurrentEvent.CurrentEvent = null;

            Assert.True(page.ShowVoipInfo);
            Assert.True(page.m_loadToFrontend.activeSelf && !page.m_loadToGame.activeSelf);
            // The title has a translation and shows translated text. The description has none, so
            // its key shows as it is.
            Assert.Equal("Demolition Week", page.m_textEventTitle.text);
            Assert.Equal("lng_event_text", page.m_textEventDescription.text);
            Assert.True(page.m_eventPanel.activeSelf);
            // The event panel replaces all of the game mode widgets.
            Assert.False(page.m_textGameModeItem.activeSelf || page.m_textGameModeText1.gameObject.activeSelf || page.m_GameModeTextBackground3.activeSelf);
            // Event lobbies show no player tables, even for elimination.
            Assert.False(page.m_tableElimination.gameObject.activeSelf);
        }

        [Fact]
        public void AnUnseenHintIsShownAndMarkedAndAfterTenMissesTheHistoriesAreReset()
        {
            // Seeding Unity's random generator makes the order of the ranked hints the same on
            // every run.
            Random.InitState(5);
            HintArray ranked = Hints("m_rankedPlay", "lng_hint_a", "lng_hint_b");
            HintArray quick = Hints("m_quickPlay", "lng_hint_quick");
            HintArray frontEnd = Hints("m_fe", "lng_hint_fe");
            Set(GameAssetSystem.GetAsset<LoadingProperties>(), "m_hintTitle", "lng_tip", "m_hintArrays", new[] { ranked, quick, frontEnd });
            Setup(ELobbyType.Ranked, EGameMode.Bounty, true);

            // The first two opens must show both ranked hints, in either order, because a hint
            // already seen is not picked again.
            MP_Loading page = OpenLoading();
            string first = page.m_textHintToGame.rawText;
            OpenLoading();
            Assert.Equal("lng_tip", page.m_textHintTitleFromGame.rawText);
            Assert.Equal(new[] { "lng_hint_a", "lng_hint_b" }, new[] { first, page.m_textHintFromGame.rawText }.OrderBy(h => h));
            // Both ranked hints are now marked as seen.
            Assert.Equal(new[] { true, true }, ranked.History);

            OpenLoading();
            // With every ranked hint seen, the third open resets the history and marks only the
            // newly shown hint.
            Assert.Single(ranked.History, seen => seen);
            // Only the array matching the ranked lobby is touched; the quick and frontend
            // histories stay unseen.
            Assert.DoesNotContain(true, quick.History.Concat(frontEnd.History));

            // A system lobby loading to the frontend leaves the to-game hint text as it was and
            // does not mark the frontend hint.
            Setup(ELobbyType.System, EGameMode.Bounty, false);
            string shown = page.m_textHintToGame.rawText;
            OpenLoading();
            Assert.Equal(shown, page.m_textHintToGame.rawText);
            Assert.False(frontEnd.History[0]);
        }

        [Fact]
        public void TheTransitionOffSoundPlaysOnlyWithAValidDescription()
        {
            MP_Loading page = (MP_Loading)Menus.GetPageById(MP_Loading.c_pageId);
            // With no description assigned, triggering the sound creates no event.
            MP_Loading.TriggerTransitionOffAudio();
            Assert.Null(page.TransitionOffAudioEvent);

            page.m_transitionOffAudio = Set(new SoundEventDescription(), "m_eventName", "ui_loading_off", "m_duration", 1f);
            // The page is added again after its description is set, so the static trigger finds
            // the page with the sound.
            Menus.AddPage(page);
            MP_Loading.TriggerTransitionOffAudio();
            Assert.True(page.TransitionOffAudioEvent.IsPlaying);
        }

        [Fact]
        public void TheUnusedLoadingStateTextIsHiddenEachFrame()
        {
            Setup(ELobbyType.Local, EGameMode.Race, true, "Track1");
            MP_Loading page = OpenLoading();
            // The loading state text starts enabled when the page opens and is switched off on the
            // next frame.
            Assert.True(page.m_textLoadingState.enabled);
            RunFrames(1);
            Assert.False(page.m_textLoadingState.enabled);
        }

        private static MP_LobbyArena OpenArena()
        {
            Menus.Forward(MP_LobbyArena.c_pageId);
            return (MP_LobbyArena)Menus.GetPageById(MP_LobbyArena.c_pageId);
        }

        [Fact]
        public void AClientSeesTheHostsArenaSettingsLockedUntilItBecomesHost()
        {
            // Arena3 is index 1 in the UI arena list (Arena1, Arena3), which the level toggle is
            // expected to show.
            Setup(ELobbyType.Quick, EGameMode.Battle, false, "Arena3");
            Context.LapLimit = 2;
            Context.TimeLimit = 180;
            Context.PointsLimit = 15;
            // An active network without NetworkServer.active makes this instance a client.
            NetworkManager.singleton.isNetworkActive = true;
            MP_LobbyArena page = OpenArena();
            RunFrames(1);

            UiToggle[] toggles = { page.m_levelToggle, page.m_lapCountToggle, page.m_timeLimitToggle, page.m_fragLimitToggle };
            Assert.Equal(new[] { 1, 2, 2, 2 }, toggles.Select(t => t.CurrentIndex));
            Assert.Equal(new[] { "lng_Arena3", "180", "15" }, new[] { page.m_levelToggle.m_value.text, page.m_timeLimitToggle.m_value.text, page.m_fragLimitToggle.m_value.text });
            Assert.DoesNotContain(toggles, t => t.interactable);
            Assert.True(page.m_networkMessage.gameObject.activeSelf);
            Assert.Equal(new[] { "P0", "P2" }, Shown(page.m_teamsIndicator.m_tableTeamA));
            // A client's arrow press must not move the locked level toggle.
            Input.PressKey(KeyCode.RightArrow);
            RunFrames(1);
            Input.ReleaseKey(KeyCode.RightArrow);
            Assert.Equal(1, page.m_levelToggle.CurrentIndex);

            // Turning the server on unlocks all four toggles and hides the network message within
            // one frame.
            NetworkServer.active = true;
            RunFrames(1);
            Assert.All(toggles, t => Assert.True(t.interactable));
            Assert.False(page.m_networkMessage.gameObject.activeSelf);
            // Interactable is only set when host status changes, not every frame, so a toggle
            // switched off by hand stays off.
            page.m_levelToggle.interactable = false;
            RunFrames(1);
            Assert.False(page.m_levelToggle.interactable);
            // NetworkServer.active is static and is reset so that later tests start as non-hosts.
            NetworkServer.active = false;
        }

        [Fact]
        public void TheHostsChoicesBecomeAnArenaTeamMatchWithAi()
        {
            Setup(ELobbyType.Local, EGameMode.Battle, false, "Arena1");
            // Teams start off so the test can see the lobby turn them on itself.
            Context.TeamsEnabled = false;
            MP_LobbyArena page = OpenArena();
            RunFrames(1);
            // One step right from Arena1 skips the hidden Arena2 and lands on Arena3.
            Input.PressKey(KeyCode.RightArrow);
            RunFrames(1);
            Input.ReleaseKey(KeyCode.RightArrow);

            // The resulting context is a team match with AI on Arena3, with a 60 time limit and 5
            // points.
            Assert.Equal(new object[] { "Arena3", true, true, 60, 5 }, new object[] { Context.LevelName, Context.TeamsEnabled, Context.HasAi, Context.TimeLimit, Context.PointsLimit });
            Assert.False(page.m_networkMessage.gameObject.activeSelf);
        }

        [Fact]
        public void TheArenaLobbyGoesBackWhenTheGameLobbyHasGoneAndHidesItsTeams()
        {
            // The credits page goes into the history first, so going back has a page to return to.
            Menus.Forward(MP_Settings_Credits.c_pageId);
            MP_LobbyArena page = OpenArena();
            RunFrames(1);
            // With the game lobby shut down, the arena page needs two frames to notice and go
            // back.
            Personas.GameLobby.ShutdownLobby(null);
            RunFrames(2);

            Assert.Equal(MP_Settings_Credits.c_pageId, Menus.ActivePage.GetPageId());
            Assert.False(page.m_teamsIndicator.gameObject.activeSelf || page.gameObject.activeSelf);
        }
    }
}
