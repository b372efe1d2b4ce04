/*
 * Tests for player personas run against a booted root whose persistent data path points at a new
 * temporary folder for each test, so cloud save files from one test never reach another.
 * PlayerTest swaps the path in its constructor. Dispose puts the path back and deletes the folder.
 * NewRun resets the frame loop and reloads the root scene, so a persona built afterwards has to
 * read back what an earlier one wrote. The tests cover saved options, ownership checks on loaded
 * saves, copies, guests and NPCs, platform names, network proxies, input tracking, rumble
 * suppression and colour choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using Engine.DataAccessSystem;
using Engine.UI;
using GameDesign;
using Gameplay;
using Multiplayer;
using Player;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    /// <summary>
    /// Boots the root with its player modules; cloud saves go to a folder of the test's own.
    /// </summary>
    public abstract class PlayerTest : GameDesignTest, IDisposable
    {
        /// <summary>
        /// Read when the instance is built, before the constructor body swaps the path, so Dispose
        /// can restore whichever path was active before this test.
        /// </summary>
        private readonly string m_savedDataPath = Application.persistentDataPath;
        /// <summary>
        /// A new GUID in "N" format adds 32 hex digits to the folder name, so every test instance
        /// writes to a folder no other instance uses.
        /// </summary>
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "PersonaTests_" + Guid.NewGuid().ToString("N"));

        protected PlayerTest()
        {
            Application.SetPersistentDataPath(SaveFolder);
        }

        /// <summary>
        /// PlayerTest lists IDisposable itself, so a Dispose call through the interface reaches
        /// this method rather than the hidden base one. It still runs the base cleanup first, then
        /// restores the path and removes the folder.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Application.SetPersistentDataPath(m_savedDataPath);
            // Directory.Delete throws on a missing folder, so the check covers tests that never
            // wrote anything.
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }
        }

        /// <summary>
        /// Looked up on every access rather than cached, so calls made after NewRun go through
        /// whatever Instance() returns at that point.
        /// </summary>
        protected static PersonaManager Personas { get { return PersonaManager.Instance(); } }

        /// <summary>
        /// Ends the program and starts it again, as a later run of the game.
        /// </summary>
        protected static void NewRun()
        {
            FrameLoop.Reset();
            GameManager.LoadRootScene(true);
        }

        protected static KeyboardWin Keyboard()
        {
            // Expects the first registered input provider to be a KeyboardWin; if it is not, the
            // cast throws InvalidCastException.
            return (KeyboardWin)GameInputModule.Instance().AllInputProviders[0];
        }

        /// <summary>
        /// Matches of a few seconds: short flow timings, one-second time limits, half a second of
        /// vehicle selection.
        /// </summary>
        protected static void ShortMatches()
        {
            LevelFlowProperties timing = GameAssetSystem.GetAsset<LevelFlowProperties>();
            Set(timing, "m_countdownDuration", 0.2f, "m_finishingDuration", 0.1f, "m_outroDuration", 0.1f);
            SetField(timing.IntroSequence, "m_duration", 0.2f);
            foreach (EGameMode mode in Enum.GetValues(typeof(EGameMode)))
            {
                GameModeProperties properties = GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(mode);
                // Only race, battle and elimination properties get a limit here. Race keeps it in
                // m_defaultTimeLimit and the other two in m_timeLimit, and each is set to 1.
                if (properties is GameModeRaceProperties || properties is BattleModeProperties || properties is GameModeEliminationProperties)
                {
                    SetField(properties, properties is GameModeRaceProperties ? "m_defaultTimeLimit" : "m_timeLimit", 1);
                }
            }
            // Car selection is an overlay page, so it is fetched by page id before its timers are
            // shortened.
            OP_CarSelect carSelect = (OP_CarSelect)OverlaySystem.Instance().GetPageById(OP_CarSelect.c_pageId);
            carSelect.m_selectionTimeLength = 0.5f;
            carSelect.m_minimumWaitAfterTimer = 0.1f;
        }
    }

    public class PersonaTests : PlayerTest
    {
        [Fact]
        public void TheLeadSavesItsFirstProfileAndTheNextRunReadsItsOptionsBack()
        {
            // The lead is given the keyboard, so bindings loaded for it land on the same provider
            // that Keyboard() returns later.
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());
            DAOPlayerOptions options = lead.GetDAO<DAOPlayerOptions>();
            options.PadRumbleEnabled = false;
            options.joypadConfigurationID = 2;
            // Action 0 is bound to key 32. The -1 entry for action 1 is not used as a key: after
            // the reload, action 1 reports 40.
            options.CustomKeyBindings = new[] { 32, -1 };
            options.MasterVolume = 0.5f;
            // Written under SaveFolder. NewRun then drops everything held in memory, so the
            // asserts that follow can only pass if this file is read back.
            lead.TriggerCloudSave();

            NewRun();
            lead = Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());

            // Two saves are recorded by the time the second run's lead has loaded: the explicit
            // save above and one more.
            Assert.Equal(2, lead.GetDAO<DAOPlayerStats>().NumberOfSaves);
            // Loaded options are applied as well as stored. The joypad configuration becomes the
            // collector's mapping id, the bindings reach the keyboard and the volume reaches
            // AudioListener.
            Assert.Equal(2, lead.InputCollector.MappingId);
            Assert.Equal(new[] { 32, -1 }, Keyboard().CustomKeyBindings);
            Assert.Equal(new[] { 32, 40 }, new[] { Keyboard().GetKeyForAction(0), Keyboard().GetKeyForAction(1) });
            Assert.Equal(0.5f, AudioListener.volume);
            // PadRumbleEnabled was saved as false, so a request to turn rumble on still leaves it
            // inactive.
            lead.SetPadRumbleActive(true);
            Assert.False(lead.IsPadRumbleActive());
            // AudioListener.volume is global, so the half volume applied by the load is set back
            // to full for the tests that follow.
            AudioListener.volume = 1f;
        }

        [Fact]
        public void ASaveOwnedByAnotherPlatformIdIsResetAndSavedAnew()
        {
            Persona first = Personas.NewLeadPersona(new PlatformID("1001"), null);
            first.GetDAO<DAOPlayerOptions>().ColourBlindMode = DAOPlayerOptions.EColourBlindMode.ModeC;
            first.TriggerCloudSave();
            // The copied file carries a save still recorded as owned by 1001, under the file name
            // that belongs to 2002.
            File.Copy(Path.Combine(SaveFolder, "CloudSave_1001.json"), Path.Combine(SaveFolder, "CloudSave_2002.json"));

            NewRun();
            // Loading that file, 2002 finds a progression owned by another id and starts from
            // reset data. The owner becomes 2002, colour-blind mode falls back to Disabled, and
            // the file is rewritten with ProgressionOwnerId 2002.
            Persona copier = Personas.NewLeadPersona(new PlatformID("2002"), null);

            Assert.Equal("2002", copier.GetDAO<DAOPlayerProgression>().OwnerId);
            Assert.Equal(DAOPlayerOptions.EColourBlindMode.Disabled, copier.GetDAO<DAOPlayerOptions>().ColourBlindMode);
            Assert.Contains("\"ProgressionOwnerId\":\"2002\"", File.ReadAllText(Path.Combine(SaveFolder, "CloudSave_2002.json")));
        }

        [Fact]
        public void CopiesGuestsAndNpcsTakeTheirOwnerTypeAndPlatformData()
        {
            AIProperties ai = GameAssetSystem.GetAsset<AIProperties>();
            // Three NPC names with a null in the middle. Description index 0 picks the first, so
            // the NPC made below is named Rusty.
            Set(ai, "m_npcNames", Items<StringArray>("Rusty", null, "Blaze"), "m_titleUnlockID", 77);
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), Keyboard());

            // A persona built from the lead gets the PersonaClone owner type and shares the lead's
            // options DAO instance, as the Assert.Same below checks.
            Persona copy = new Persona(lead);
            // The guest's third argument, 2, is the value that shows up as CurrentID on its
            // platform data object.
            Persona guest = new Persona(new PlatformID("guest"), true, 2, true);
            Persona npc = Personas.NewLocalPersona(new PlatformID("npc"), null, 0);
            npc.TriggerPlatformLoad();
            Assert.Equal(new[] { DataOwnerType.PersonaClone, DataOwnerType.PersonaGuest, DataOwnerType.PersonaNPC },
                new[] { copy.DataManager.OwnerType, guest.DataManager.OwnerType, npc.DataManager.OwnerType });
            Assert.Same(lead.GetDAO<DAOPlayerOptions>(), copy.GetDAO<DAOPlayerOptions>());
            Assert.Equal(2, ((DOPlatformNPC)guest.DataManager.DataObjectArray[(int)DataObjectTypes.Platform]).CurrentID);
            Assert.Equal("Rusty", npc.GetName());

            // The host takes over a dropped player as AI.
            Persona dropped = new Persona(new PlatformID("3003"), false, -1);
            DAOLobby lobby = dropped.GetDAO<DAOLobby>();
            lobby.LobbyIndex = 2;
            lobby.TeamChoice = TeamManager.TeamID.TeamB;
            lobby.IsHost = true;
            // Conversion keeps the lobby slot and team but drops host status. Index 2 and TeamB
            // remain, IsHost turns false, and the persona becomes local and an NPC.
            dropped.ConvertPersonaToLocallyOwnedNPC(0, new PlatformID("ai"), true);

            // Read again after the conversion rather than through the reference taken before it.
            lobby = dropped.GetDAO<DAOLobby>();
            Assert.True(dropped.IsLocal && dropped.IsNPC);
            // LobbyIndex compares as a byte, which is why the expected array holds (byte)2.
            Assert.Equal(new object[] { (byte)2, TeamManager.TeamID.TeamB, false }, new object[] { lobby.LobbyIndex, lobby.TeamChoice, lobby.IsHost });
        }

        [Fact]
        public void QueriesAnswerAndOnlyTheLeadWritesItsPlatformData()
        {
            // After a Steam launch is marked and the boot check has run, the lead id and the
            // lead's name come from the Steam side, which the assert expects to report
            // Environment.UserName.
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            Steam.SteamModule.BootCheck();
            Persona lead = Personas.NewLeadPersona(PersonaManager.ConstructLocalLeadPlatformId(), null);
            Persona other = Personas.NewLocalPersona(new PlatformID("DEBUG"), null, -1);
            string steamName = Environment.UserName;

            // A user name longer than DAOLobby.c_maxNameLength is cut to that many characters; a
            // shorter name is kept whole.
            Assert.Equal(steamName.Substring(0, Math.Min(steamName.Length, DAOLobby.c_maxNameLength)), lead.GetName());

            lead.GetDAO<DAOLobby>().m_truncatedName = "Lead";
            other.GetDAO<DAOLobby>().m_truncatedName = "Other";
            // After one frame only the lead's platform data counts as synced and holds "Lead"
            // under the player-name key. The other local persona's platform data stays unsynced.
            RunFrames(1);
            Assert.True(lead.DataManager.ComputeSyncStatus(DataAccessPropertyFlags.Platform, false));
            Assert.Equal("Lead", lead.DataManager.DataObjectArray[(int)DataObjectTypes.Platform].Values[DOPlatform.c_playerNameKey]);
            Assert.False(other.DataManager.ComputeSyncStatus(DataAccessPropertyFlags.Platform, false));

            // Once SteamIDOverride is set in the boot config, the constructed lead id is that
            // string instead of the Steam id.
            BootConfig.Initialise();
            BootConfig.Instance.SteamIDOverride = "override";
            Assert.Equal("override", PersonaManager.ConstructLocalLeadPlatformId().Value);
        }

        [Fact]
        public void AProxyCarriesItsPersonaAcrossAndTheLeadSyncsItsSharedDataToTheHost()
        {
            // Proxies are created while the NetworkManager is active. Switching it off at the end
            // has to clear the lead's proxy within one frame.
            NetworkManager network = new GameObject("Network").AddComponent<NetworkManager>();
            network.isNetworkActive = true;
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), null);
            Persona npc = Personas.NewLocalPersona(new PlatformID("npc7"), null, 3);

            // Replayed through a host, the NPC's creation message adds a remote persona at lobby
            // index 0. It is an NPC that is not local, with id npc7, description index 3 and the
            // lead's id 1001 as parent.
            MMNetworkProxy remoteNpcProxy = SpawnProxy(npc, 1, 9, new GameObject("NpcProxy").AddComponent<MMNetworkProxy>());
            Persona remoteNpc = Personas.GameLobby.GetMemberByArrayIndex(0);
            Assert.True(remoteNpc.IsNPC && !remoteNpc.IsLocal);
            Assert.Equal(new object[] { "npc7", 3, "1001" }, new object[] { remoteNpc.PlatformID.Value, remoteNpc.NpcDescriptionIndex, remoteNpcProxy.ParentPlatformID });

            // Two linked connections join the lead's proxy to a host end, whose handler records
            // every shared-data update it receives.
            NetworkConnection toHost = new NetworkConnection();
            NetworkConnection hostEnd = new NetworkConnection();
            NetworkConnection.Link(toHost, hostEnd);
            List<DONetworked.NetworkDataMessage> received = new List<DONetworked.NetworkDataMessage>();
            hostEnd.RegisterHandler((short)MessageType.ClientPersonaUpdated_NetShared, m => received.Add(m.ReadMessage<DONetworked.NetworkDataMessage>()));
            MMNetworkProxy leadProxy = new GameObject("LeadProxy").AddComponent<MMNetworkProxy>();
            // The local-player and client flags plus connectionToServer make this the proxy that
            // carries the lead's updates to the host.
            leadProxy.isLocalPlayer = true;
            leadProxy.isClient = true;
            leadProxy.connectionToServer = toHost;
            SpawnProxy(lead, 0, 5, leadProxy);

            // Three syncs produce two messages. The second sync has nothing new to send, and the
            // third carries the TeamB change under net id 5, the id SpawnProxy gave the lead's
            // proxy.
            lead.TriggerNetworkSync();
            lead.TriggerNetworkSync();
            lead.GetDAO<DAOLobby>().TeamChoice = TeamManager.TeamID.TeamB;
            lead.TriggerNetworkSync();
            Assert.Equal(2, received.Count);
            Assert.Equal(5u, received[1].NetId);

            // A non-local persona with the same id takes in that message as the host would, and
            // its lobby DAO picks up TeamB.
            Persona leadOnHost = new Persona(new PlatformID("1001"), false, -1);
            ((DONetworked)leadOnHost.DataManager.DataObjectArray[(int)DataObjectTypes.NetworkShared]).Receive(received[1]);
            Assert.Equal(TeamManager.TeamID.TeamB, leadOnHost.GetDAO<DAOLobby>().TeamChoice);

            network.isNetworkActive = false;
            RunFrames(1);
            Assert.Null(lead.NetworkProxy);
        }

        /// <summary>
        /// Serialises the persona's creation message and initialises a host proxy from those bytes
        /// under the given controller id. It then assigns the net id and spawns the proxy onto
        /// clientCopy, which is returned so the caller gets the client side.
        /// </summary>
        private static MMNetworkProxy SpawnProxy(Persona persona, short controllerId, uint netId, MMNetworkProxy clientCopy)
        {
            NetworkWriter writer = new NetworkWriter();
            MMNetworkProxy.GetCreationMessageToSend(persona, controllerId).Serialize(writer);
            MMNetworkProxy hostProxy = new GameObject("HostProxy").AddComponent<MMNetworkProxy>();
            hostProxy.ServerInitialise(controllerId, new NetworkReader(writer.ToArray()));
            hostProxy.netId = new NetworkInstanceId(netId);
            NetworkServer.Spawn(hostProxy, clientCopy);
            return clientCopy;
        }

        [Fact]
        public void EachFrameTracksTheLastInputAndReportsAnUnpluggedPad()
        {
            // The pad is connected and a frame is run before the lead exists, so the pad is
            // registered as provider 1 behind the keyboard at 0.
            Input.ConnectJoystick("Pad");
            RunFrames(1);
            InputProvider pad = GameInputModule.Instance().AllInputProviders[1];
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), GameInputModule.Instance().GetFirstValidInputProvider());
            lead.AddInputProvider(pad);
            int promptRedraws = 0;
            OverlaySystem.Instance().OnPromptsRefreshed += () => promptRedraws++;

            // The first press makes the pad the lead's last input; the Space press after it makes
            // the keyboard the last input again.
            Input.PressKey((KeyCode)350);
            RunFrames(1);
            Assert.Same(pad, lead.LastInput);
            Input.PressKey(KeyCode.Space);
            RunFrames(1);
            Assert.Same(Keyboard(), lead.LastInput);
            // A frame with no change adds no redraw, so the count of 2 matches the two switches of
            // last input.
            RunFrames(1);
            Assert.Equal(2, promptRedraws);

            // One frame after the pad is unplugged, UiPadRemoval reports it as the lead's
            // disconnected provider.
            Input.DisconnectJoystick(0);
            RunFrames(1);
            Assert.Same(pad, UiPadRemoval.Instance().GetDisconnectedProvider(lead));

            // With the pad added for Multiplayer and that input type active, a Space press still
            // leaves the pad as the collector's last valid input.
            lead.AddInputProvider(pad, GameInputModule.eInputType.Multiplayer);
            GameInputModule.Instance().SetInputType(GameInputModule.eInputType.Multiplayer);
            Input.PressKey(KeyCode.Space);
            RunFrames(1);
            Assert.Same(pad, lead.InputCollector.LastValidInput);
        }

        [Fact]
        public void RumbleStaysSuppressedUntilEveryRequestAndPauseIsLifted()
        {
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), null);
            Assert.False(lead.IsPadRumbleActive());

            // Requests are not banked. Two ons followed by one off leave rumble inactive, and a
            // further on is needed.
            lead.SetPadRumbleActive(true);
            lead.SetPadRumbleActive(true);
            lead.SetPadRumbleActive(false);
            Assert.False(lead.IsPadRumbleActive());
            lead.SetPadRumbleActive(true);

            // An off requested while the game is paused stays in force after the pause ends.
            GameStateManager.Instance().TriggerToGame();
            GameStateLevel.Instance().SetGamePaused(true);
            lead.SetPadRumbleActive(false);
            GameStateLevel.Instance().SetGamePaused(false);
            Assert.False(lead.IsPadRumbleActive());
            lead.SetPadRumbleActive(true);

            // A pause suppresses rumble by itself. Leaving the game with Quit lifts that
            // suppression, and rumble is active again.
            GameStateLevel.Instance().SetGamePaused(true);
            Assert.False(lead.IsPadRumbleActive());
            GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Quit);
            Assert.True(lead.IsPadRumbleActive());
        }

        [Fact]
        public void TheColourComesFromTheLocalSlotOrTheTeam()
        {
            LevelLoadingContext level = LevelLoadingContext.Instance();
            Persona lead = Personas.NewLeadPersona(new PlatformID("1001"), null);
            Persona rival = new Persona(new PlatformID("2002"), false, -1);
            ColorArray local = Game.GameUiModule.Instance().UIProperties.LocalColors;

            // In LocalDeathmatch the colour is the LocalColors entry at the persona's lobby index,
            // here 1.
            level.GameMode = EGameMode.LocalDeathmatch;
            lead.GetDAO<DAOLobby>().LobbyIndex = 1;
            Assert.Equal(local[1], lead.GetColorFromGameModeProperties());

            Color friendly = TeamManager.Instance().GetFriendlyTeamColor();
            Color enemy = TeamManager.Instance().GetEnemyTeamColor();
            // In CaptureTheFlag, before teams are enabled, the lead gets the friendly colour and
            // the rival the enemy one.
            level.GameMode = EGameMode.CaptureTheFlag;
            Assert.Equal(new[] { friendly, enemy }, new[] { lead.GetColorFromGameModeProperties(), rival.GetColorFromGameModeProperties() });

            // With teams enabled and both entrants on TeamB, the rival is on the lead's team and
            // so gets the friendly colour.
            level.TeamsEnabled = true;
            GDEntrantObject leadEntrant = Spawn<GDEntrantObject>("Lead", 0, Vector3.zero);
            GDEntrantObject rivalEntrant = Spawn<GDEntrantObject>("Rival", 0, Vector3.zero);
            leadEntrant.Persona = lead;
            rivalEntrant.Persona = rival;
            leadEntrant.Team = new Team(TeamManager.TeamID.TeamB);
            rivalEntrant.Team = new Team(TeamManager.TeamID.TeamB);
            Assert.Equal(friendly, rival.GetColorFromGameModeProperties());
        }
    }
}
