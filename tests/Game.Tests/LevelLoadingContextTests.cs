/*
 * Tests for the level-loading context, run against a small replaced asset set: four vehicles,
 * three levels and one lead persona. The constructor writes the vehicle and level lists into the
 * shared asset objects before boot configuration runs, so every launch method sees only these
 * entries. Each test drives the singleton context through one entry point (local skirmish,
 * tutorial, lap tool, playlist, host or client launch, mutators, AI backfill). It then reads the
 * result back from the context properties and from each lobby member's DAOLobby through the
 * Members helper.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.DataAccessSystem;
using Gameplay;
using Gameplay.Mutator;
using OnlineServices.Contracts;
using Player;
using Tutorials;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    /// <summary>
    /// Four vehicles, a track, two arenas (one hidden) and the lead.
    /// </summary>
    public class LevelLoadingContextTests : PlayerTest
    {
        /// <summary>
        /// Read through Instance() on every access, so each test works on whatever single context
        /// the game keeps rather than a copy held by the test class.
        /// </summary>
        private static LevelLoadingContext Context { get { return LevelLoadingContext.Instance(); } }
        /// <summary>
        /// The lead persona created in the constructor; later tests edit its DAOLobby directly to
        /// set up group IDs, teams and vehicle choices before a launch.
        /// </summary>
        private readonly Persona m_lead;

        /// <summary>
        /// Replaces the private lists on the shared loader assets before BootConfig.Initialise, so
        /// boot configuration and every later lookup only find these four vehicles and three
        /// levels. The vehicle flags are chosen so that only Buggy and Tank are in master and not
        /// in DLC, and the level flags leave Arena2 as the one level not available in the UI.
        /// </summary>
        public LevelLoadingContextTests()
        {
            SetField(GameAssetSystem.GetAsset<VehicleLoaderProperties>(), "m_vehicles", new List<VehicleProperties>
            {
                Vehicle("Buggy", true, false, true), Vehicle("Tank", true, false, false), Vehicle("DlcCar", true, true, true), Vehicle("Proto", false, false, true),
            });
            SetField(GameAssetSystem.GetAsset<LevelListProperties>(), "m_levels", new List<LevelPropertiesBase>
            {
                Level("Track1", ELevelType.Track, true), Level("Arena1", ELevelType.Arena, true), Level("Arena2", ELevelType.Arena, false),
            });
            BootConfig.Initialise();
            m_lead = Personas.NewLeadPersona(new PlatformID("1001"), null);
        }

        /// <summary>
        /// Builds a vehicle asset with its private name and availability flags set, and also sets
        /// the Unity object name so that lookups by object name and by vehicle name agree.
        /// </summary>
        private static VehicleProperties Vehicle(string name, bool master, bool dlc, bool skirmishAuto)
        {
            VehicleProperties vehicle = Asset<VehicleProperties>("m_vehicleName", name, "m_availableInMaster", master, "m_availableInDLC", dlc, "m_availableInSkirmishAuto", skirmishAuto);
            vehicle.name = name;
            return vehicle;
        }

        /// <summary>
        /// Builds a level asset of the given type and UI availability; the level is found by its
        /// object name, which is the only name it carries.
        /// </summary>
        private static LevelProperties Level(string name, ELevelType type, bool inUi)
        {
            LevelProperties level = Asset<LevelProperties>("m_levelType", type, "m_availableInUi", inUi);
            level.name = name;
            return level;
        }

        /// <summary>
        /// Wraps each name in a VehicleChoice and packs them into a VehicleChoiceArray, keeping the
        /// order given, for the tutorial stage AI lists.
        /// </summary>
        private static VehicleChoiceArray Choices(params string[] names)
        {
            return Items<VehicleChoiceArray>(names.Select(name => (object)new VehicleChoice(name)).ToArray());
        }

        private static GameLobbyGroup Lobby { get { return Personas.GameLobby; } }

        /// <summary>
        /// Collects one value per lobby member in array-index order, read from that member's
        /// DAOLobby. The length is MemberCount at the moment of the call, so an empty lobby gives
        /// an empty array.
        /// </summary>
        private static T[] Members<T>(System.Func<DAOLobby, T> value)
        {
            T[] values = new T[Lobby.MemberCount];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = value(Lobby.GetMemberByArrayIndex(i).GetDAO<DAOLobby>());
            }
            return values;
        }

        [Fact]
        public void ALocalSkirmishFillsTheMatchAndGoesToTheGame()
        {
            Context.StartSkirmishLobby();
            Context.LobbyType = ELobbyType.Local;
            Context.GameMode = EGameMode.CaptureTheFlag;
            Context.TeamsEnabled = true;
            Context.LevelIsRandom = true;

            Context.LaunchLocalContext();

            // Arena1 is the only arena left available in the UI, so a random level for capture the
            // flag is expected to land there.
            Assert.Equal("Arena1", Context.LevelName);
            // With teams on, members alternate TeamA, TeamB by lobby position, and spawn indices
            // pair up within each team: 0, 0, 1, 1.
            Assert.Equal(new[] { TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB, TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB }, Members(dao => dao.TeamChoice));
            Assert.Equal(new byte[] { 0, 0, 1, 1 }, Members(dao => dao.SpawnIndex));
            // Only vehicles in master and not in DLC are kept: Buggy and Tank pass, DlcCar is DLC
            // and Proto is not in master. Each member's VehicleIndex then has to point into this
            // two-entry list.
            Assert.Equal(new[] { "Buggy", "Tank" }, Context.AllowedVehicles);
            Assert.All(Members(dao => dao.VehicleIndex), index => Assert.InRange(index, 0, 1));
            Assert.True(GameStateManager.Instance().GetCurrentGameState().InGame());
        }

        [Fact]
        public void TheTutorialRaceAndBattleTakeTheirLevelsVehiclesAndLimits()
        {
            TutorialProperties.StageProperties stages = new TutorialProperties.StageProperties();
            // The race stage gives the player Buggy and the AI Tank and Proto; the race-restart
            // stage supplies the lap limit of 2 checked below.
            stages[(int)TutorialModule.ETutorialStage.RaceSetup] = Asset<TutorialStagePropertiesRaceSetup>("m_playerVehicleChoice", new VehicleChoice("Buggy"), "m_aiVehicleChoices", Choices("Tank", "Proto"));
            stages[(int)TutorialModule.ETutorialStage.RaceRestart] = Asset<TutorialStagePropertiesRaceRestart>("m_lapLimit", 2);
            stages[(int)TutorialModule.ETutorialStage.BattleSetup] = Asset<TutorialStagePropertiesBattleSetup>("m_playerVehicleChoice", new VehicleChoice("Tank"), "m_aiVehicleChoices", Choices("Buggy"));
            Set(GameAssetSystem.GetAsset<TutorialProperties>(), "m_raceTrack", "Track1", "m_battleArena", "Arena1", "m_stages", stages);
            // The lobby is activated first because the tutorial launch fills an existing lobby
            // rather than starting one.
            Lobby.ActivateLobby(null, 0, false);

            Context.LaunchTutorialRaceContext();

            Assert.Equal(new object[] { ELobbyType.Tutorial, EGameMode.TutorialRace, "Track1", 2, false }, new object[] { Context.LobbyType, Context.GameMode, Context.LevelName, Context.LapLimit, Context.TeamsEnabled });
            // The indices refer to the full vehicle list built in the constructor: Buggy 0 for the
            // player, then Tank 1 and Proto 3 for the two AI.
            Assert.Equal(new[] { 0, 1, 3 }, Members(dao => dao.VehicleIndex));

            // Moves the tutorial to the battle stage and rebuilds the lobby, so the battle launch
            // starts from a fresh lobby and reads the battle stage's vehicles.
            TutorialModule.Instance().SetCurrentTutorialStageId(TutorialModule.ETutorialStage.BattleSetup);
            Lobby.ShutdownLobby(null);
            Lobby.ActivateLobby(null, 0, false);
            Context.LaunchTutorialBattleContext(true);

            Assert.Equal(new object[] { EGameMode.TutorialBattle, "Arena1", 10, 60 }, new object[] { Context.GameMode, Context.LevelName, Context.PointsLimit, Context.TimeLimit });
            // The battle launch does not enter the game at once; only after one more frame does
            // the game state report InGame.
            Assert.False(GameStateManager.Instance().GetCurrentGameState().InGame());
            RunFrames(1);
            Assert.True(GameStateManager.Instance().GetCurrentGameState().InGame());
        }

        [Fact]
        public void TheLapToolRacesItsTrackOverItsLapsWithADebugLead()
        {
            // The lap count comes from the lap tool asset and the track from the lap tool module's
            // current state; the launch must copy both into the context.
            SetField(GameAssetSystem.GetAsset<LapToolProperties>(), "m_lapCount", 5);
            LapToolModule.Instance().CurrentState.m_trackName = "Track1";

            Context.LaunchLapToolContext(false);

            Assert.Equal(new object[] { ELobbyType.Debug, EGameMode.Race, "Track1", 5 }, new object[] { Context.LobbyType, Context.GameMode, Context.LevelName, Context.LapLimit });
            // The lap tool lobby holds a single member whose platform ID value is "DEBUG", not the
            // lead persona made in the constructor.
            Assert.Equal(new object[] { 1, "DEBUG" }, new object[] { Lobby.MemberCount, Lobby.GetMemberByArrayIndex(0).PlatformID.Value });
        }

        [Fact]
        public void APlaylistPicksTheModeLevelVehiclesMutatorsAndLimits()
        {
            Playlist race = new Playlist { Type = "quick", SubType = "race", GameModes = { "Race" }, Levels = { "Track1" } };
            // The battle playlist mixes valid and unmatched entries. Track1 is not an arena and
            // "Missing" matches no level, which leaves Arena1. "Nope" matches no vehicle and
            // DlcCar is DLC, which leaves Tank. "Bogus" names no mutator type.
            Playlist battle = new Playlist
            {
                Type = "quick", SubType = "battle", GameModes = { "capturetheflag" }, Levels = { "Track1", "Arena1", "Missing" }, Vehicles = { "Tank", "DlcCar", "Nope" },
                Mutators = { new PlaylistMutator { Name = "FlagPointsLimit", Parameter1 = 4 }, new PlaylistMutator { Name = "Bogus", Parameter1 = 1 }, new PlaylistMutator { Name = "RaceLapCount", Parameter1 = 9 } },
            };
            Playlist eventList = new Playlist { Type = "event", SubType = "any", GameModes = { "Elimination" }, Levels = { "Arena1", "Track1" } };
            Context.Playlists = new GetPlaylistsResult { Playlists = { race, battle, eventList } };

            Context.SetPlaylist(ELobbyType.Quick, EPlaylistType.Battle);
            Context.SetGameModeAndLevelBasedOnPlaylist();

            // FlagPointsLimit 4 sets the points limit to 4, while the time limit stays at 60. The
            // lap-count mutator is still stored (checked next) even though this is a
            // capture-the-flag match.
            Assert.Equal(new object[] { EGameMode.CaptureTheFlag, "Arena1", true, 4, 60 }, new object[] { Context.GameMode, Context.LevelName, Context.TeamsEnabled, Context.PointsLimit, Context.TimeLimit });
            Assert.Equal(new[] { "Tank" }, Context.AllowedVehicles);
            Assert.Equal(9f, Context.GetMutator(MutatorType.RaceLapCount));

            // Asking for a random event playlist picks the only event playlist; its Elimination
            // mode is reported as the playlist type, with Track1 as the level, no teams and six
            // players at most.
            Context.SetPlaylist(ELobbyType.Event, EPlaylistType.Random);
            Context.SetGameModeAndLevelBasedOnPlaylist();
            Assert.Equal(new object[] { EPlaylistType.Elimination, EGameMode.Elimination, "Track1", false, 6 },
                new object[] { Context.PlayListType, Context.GameMode, Context.LevelName, Context.TeamsEnabled, Context.GetMaxPlayerCount() });
        }

        [Fact]
        public void MutatorsAreAddedClearedAndOverriddenFromTheConsole()
        {
            // The boot config entry of BombTimeLimit 90 is expected to survive SetupMutators and
            // become the time limit below.
            BootConfig.Instance.MutatorArray = new MutatorArray(1);
            BootConfig.Instance.MutatorArray[0] = new MutatorEntry { m_type = MutatorType.BombTimeLimit, m_value = 90 };
            Context.GameMode = EGameMode.BombDelivery;
            Context.AddMutator(MutatorType.BombPointsLimit, 3f);
            Context.AddMutator(MutatorType.FlagTimeLimit, true);
            // A bool mutator is stored as 1f, and UltimateChargeModifier, which was never added,
            // reads 1f.
            Assert.Equal(new[] { 3f, 1f, 1f }, new[] { Context.GetMutator(MutatorType.BombPointsLimit), Context.GetMutator(MutatorType.FlagTimeLimit), Context.GetMutator(MutatorType.UltimateChargeModifier) });

            Engine.Console.Execute("mutators_add BombPointsLimit 7");
            // A console add of an unknown mutator name returns this exact failure text; the
            // earlier valid add changes BombPointsLimit from 3 to 7.
            Assert.Equal("Failed to add Mutator", Engine.Console.Execute("mutators_add Bogus 7"));

            Context.SetupMutators(true);
            Context.SetPropertiesBasedOnLevelType(ELevelType.Arena);
            // After SetupMutators(true), the console value 7 is kept and the FlagTimeLimit added
            // in code reads 0; the arena properties then take points 7 and time 90.
            Assert.Equal(new[] { 7f, 0f }, new[] { Context.GetMutator(MutatorType.BombPointsLimit), Context.GetMutator(MutatorType.FlagTimeLimit) });
            Assert.Equal(new[] { 7, 90 }, new[] { Context.PointsLimit, Context.TimeLimit });

            // Race settings give 3 laps.
            Context.GameMode = EGameMode.Race;
            // With no lap mutator set, the race defaults to 3 laps; after the console adds
            // RaceLapCount 5, the same call gives 5.
            Context.SetPropertiesBasedOnLevelType(ELevelType.Track);
            Assert.Equal(3, Context.LapLimit);
            Engine.Console.Execute("mutators_add RaceLapCount 5");
            Context.SetPropertiesBasedOnLevelType(ELevelType.Track);
            Assert.Equal(5, Context.LapLimit);
            Context.GameMode = EGameMode.Debug;
            Context.SetPropertiesBasedOnLevelType(ELevelType.Debug);
            // Debug mode gives 50 points and 3 laps even though RaceLapCount 5 is still set.
            Assert.Equal(new[] { 50, 3 }, new[] { Context.PointsLimit, Context.LapLimit });
        }

        [Fact]
        public void LinesTypedAtTheConsoleRunOnTheFrameLoopAndTheirAnswersArePrinted()
        {
            // Both lines go in as typed text and run inside one frame; the valid line's reply and
            // the failure reply are both expected in the log in order.
            Input.TypeText("mutators_add RaceLapCount 5\nmutators_add Bogus 7\n");
            RunFrames(1);
            Assert.Equal(5f, Context.GetMutator(MutatorType.RaceLapCount));
            Assert.Equal(new[] { "Log: Added Mutator RaceLapCount with value 5", "Log: Failed to add Mutator" }, Log.Where(line => line.Contains("Mutator")));
        }

        [Fact]
        public void AiBackfillsToTheLimitOfTheLobbyOrMode()
        {
            (ELobbyType, EGameMode)[] matches = { (ELobbyType.Local, EGameMode.Race), (ELobbyType.Quick, EGameMode.Race), (ELobbyType.Quick, EGameMode.Elimination), (ELobbyType.Ranked, EGameMode.Race), (ELobbyType.Quick, EGameMode.Debug) };
            int[] counts = new int[matches.Length];
            // Each pass starts a fresh skirmish lobby, so the counts do not build on each other.
            // Local race fills to 4, quick race to 12, quick elimination to 6, while ranked and
            // debug add no AI and keep only the lead.
            for (int i = 0; i < matches.Length; i++)
            {
                Context.StartSkirmishLobby();
                Context.LobbyType = matches[i].Item1;
                Context.GameMode = matches[i].Item2;
                Context.SetupAi();
                counts[i] = Lobby.MemberCount;
            }

            Assert.Equal(new[] { 4, 12, 6, 1, 1 }, counts);
            // With ranked AI switched on, the offline launch fills to 12 members with LobbyIndex
            // numbered 0 through 11 in array order.
            BootConfig.Instance.RankedMatchingAlllowsAi = true;
            Context.LobbyType = ELobbyType.Ranked;
            Context.GameMode = EGameMode.Race;
            Context.AllowedVehicles = new List<string> { "Tank" };
            Context.LaunchPlaylistAsOffline();
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (byte)i), Members(dao => dao.LobbyIndex));
        }

        [Fact]
        public void TheHostTakesTeamsFromMatchmakingAndAClientCannotChangeTheLobbyType()
        {
            Persona remote = new Persona(new PlatformID("2002"), false, -1);
            Persona stray = new Persona(new PlatformID("3003"), false, -1);
            Lobby.ActivateLobby(null, 0, false);
            Lobby.AddLobbyMember(remote, true);
            Lobby.AddLobbyMember(stray, true);
            // The lobby now holds four members in order: lead, remote, stray, NPC.
            Lobby.AddNPC(3);
            m_lead.GetDAO<DAOLobby>().FELobbyGroupID = 77;
            remote.GetDAO<DAOLobby>().FELobbyGroupID = 88;
            Context.TeamsEnabled = true;
            Context.AllowedVehicles = new List<string> { "Buggy" };
            // Group 77 belongs to the lead and 88 to the remote; the stray has no group in the
            // result.
            MatchmakingResult result = new MatchmakingResult { Groups = new List<MatchmakingGroup> { new MatchmakingGroup { GroupLobbyId = "77", Team = 2 }, new MatchmakingGroup { GroupLobbyId = "88", Team = 0 } } };

            Context.LaunchPlaylistAsHost(result);

            // Matchmaking team 2 puts the lead on TeamB and team 0 puts the remote on TeamA. The
            // stray, with no group, ends on TeamA and the NPC on TeamB.
            Assert.Equal(new[] { TeamManager.TeamID.TeamB, TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB }, Members(dao => dao.TeamChoice));
            // Only the lead and the NPC get vehicle 0 (Buggy, the single allowed vehicle); the two
            // remote personas keep -1.
            Assert.Equal(new[] { 0, -1, -1, 0 }, Members(dao => dao.VehicleIndex));

            NetworkManager.singleton.isNetworkActive = true;
            Context.LobbyType = ELobbyType.Ranked;
            m_lead.GetDAO<DAOLobby>().TeamChoice = TeamManager.TeamID.TeamA;
            m_lead.GetDAO<DAOLobby>().VehicleIndex = -1;
            // With the network active, the client launch is expected to end with a Debug lobby
            // type and to give the lead vehicle 0 in place of -1.
            Context.LaunchPlaylistAsClient();
            Assert.Equal(ELobbyType.Debug, Context.LobbyType);
            Assert.Equal(0, m_lead.GetDAO<DAOLobby>().VehicleIndex);
            // A lobby type set while the server is active is still read back as Ranked after the
            // server is switched off.
            NetworkServer.active = true;
            Context.LobbyType = ELobbyType.Ranked;
            NetworkServer.active = false;
            Assert.Equal(ELobbyType.Ranked, Context.LobbyType);
        }
    }
}
