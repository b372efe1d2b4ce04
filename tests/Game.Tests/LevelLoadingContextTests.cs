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
        private static LevelLoadingContext m_context { get { return LevelLoadingContext.Instance(); } }
        private readonly Persona m_lead;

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

        private static VehicleProperties Vehicle(string name, bool master, bool dlc, bool skirmishAuto)
        {
            VehicleProperties vehicle = Asset<VehicleProperties>("m_vehicleName", name, "m_availableInMaster", master, "m_availableInDLC", dlc, "m_availableInSkirmishAuto", skirmishAuto);
            vehicle.name = name;
            return vehicle;
        }

        private static LevelProperties Level(string name, ELevelType type, bool inUi)
        {
            LevelProperties level = Asset<LevelProperties>("m_levelType", type, "m_availableInUi", inUi);
            level.name = name;
            return level;
        }

        private static VehicleChoiceArray Choices(params string[] names)
        {
            return Items<VehicleChoiceArray>(names.Select(name => (object)new VehicleChoice(name)).ToArray());
        }

        private static GameLobbyGroup Lobby { get { return Personas.GameLobby; } }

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
            m_context.StartSkirmishLobby();
            m_context.LobbyType = ELobbyType.Local;
            m_context.GameMode = EGameMode.CaptureTheFlag;
            m_context.TeamsEnabled = true;
            m_context.LevelIsRandom = true;

            m_context.LaunchLocalContext();

            Assert.Equal("Arena1", m_context.LevelName);
            Assert.Equal(new[] { TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB, TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB }, Members(dao => dao.TeamChoice));
            Assert.Equal(new byte[] { 0, 0, 1, 1 }, Members(dao => dao.SpawnIndex));
            Assert.Equal(new[] { "Buggy", "Tank" }, m_context.AllowedVehicles);
            Assert.All(Members(dao => dao.VehicleIndex), index => Assert.InRange(index, 0, 1));
            Assert.True(GameStateManager.Instance().GetCurrentGameState().InGame());
        }

        [Fact]
        public void TheTutorialRaceAndBattleTakeTheirLevelsVehiclesAndLimits()
        {
            TutorialProperties.StageProperties stages = new TutorialProperties.StageProperties();
            stages[(int)TutorialModule.ETutorialStage.RaceSetup] = Asset<TutorialStagePropertiesRaceSetup>("m_playerVehicleChoice", new VehicleChoice("Buggy"), "m_aiVehicleChoices", Choices("Tank", "Proto"));
            stages[(int)TutorialModule.ETutorialStage.RaceRestart] = Asset<TutorialStagePropertiesRaceRestart>("m_lapLimit", 2);
            stages[(int)TutorialModule.ETutorialStage.BattleSetup] = Asset<TutorialStagePropertiesBattleSetup>("m_playerVehicleChoice", new VehicleChoice("Tank"), "m_aiVehicleChoices", Choices("Buggy"));
            Set(GameAssetSystem.GetAsset<TutorialProperties>(), "m_raceTrack", "Track1", "m_battleArena", "Arena1", "m_stages", stages);
            Lobby.ActivateLobby(null, 0, false);

            m_context.LaunchTutorialRaceContext();

            Assert.Equal(new object[] { ELobbyType.Tutorial, EGameMode.TutorialRace, "Track1", 2, false }, new object[] { m_context.LobbyType, m_context.GameMode, m_context.LevelName, m_context.LapLimit, m_context.TeamsEnabled });
            Assert.Equal(new[] { 0, 1, 3 }, Members(dao => dao.VehicleIndex));

            TutorialModule.Instance().SetCurrentTutorialStageId(TutorialModule.ETutorialStage.BattleSetup);
            Lobby.ShutdownLobby(null);
            Lobby.ActivateLobby(null, 0, false);
            m_context.LaunchTutorialBattleContext(true);

            Assert.Equal(new object[] { EGameMode.TutorialBattle, "Arena1", 10, 60 }, new object[] { m_context.GameMode, m_context.LevelName, m_context.PointsLimit, m_context.TimeLimit });
            Assert.False(GameStateManager.Instance().GetCurrentGameState().InGame());
            RunFrames(1);
            Assert.True(GameStateManager.Instance().GetCurrentGameState().InGame());
        }

        [Fact]
        public void TheLapToolRacesItsTrackOverItsLapsWithADebugLead()
        {
            SetField(GameAssetSystem.GetAsset<LapToolProperties>(), "m_lapCount", 5);
            LapToolModule.Instance().CurrentState.m_trackName = "Track1";

            m_context.LaunchLapToolContext(false);

            Assert.Equal(new object[] { ELobbyType.Debug, EGameMode.Race, "Track1", 5 }, new object[] { m_context.LobbyType, m_context.GameMode, m_context.LevelName, m_context.LapLimit });
            Assert.Equal(new object[] { 1, "DEBUG" }, new object[] { Lobby.MemberCount, Lobby.GetMemberByArrayIndex(0).PlatformID.Value });
        }

        [Fact]
        public void APlaylistPicksTheModeLevelVehiclesMutatorsAndLimits()
        {
            Playlist race = new Playlist { Type = "quick", SubType = "race", GameModes = { "Race" }, Levels = { "Track1" } };
            Playlist battle = new Playlist
            {
                Type = "quick", SubType = "battle", GameModes = { "capturetheflag" }, Levels = { "Track1", "Arena1", "Missing" }, Vehicles = { "Tank", "DlcCar", "Nope" },
                Mutators = { new PlaylistMutator { Name = "FlagPointsLimit", Parameter1 = 4 }, new PlaylistMutator { Name = "Bogus", Parameter1 = 1 }, new PlaylistMutator { Name = "RaceLapCount", Parameter1 = 9 } },
            };
            Playlist eventList = new Playlist { Type = "event", SubType = "any", GameModes = { "Elimination" }, Levels = { "Arena1", "Track1" } };
            m_context.Playlists = new GetPlaylistsResult { Playlists = { race, battle, eventList } };

            m_context.SetPlaylist(ELobbyType.Quick, EPlaylistType.Battle);
            m_context.SetGameModeAndLevelBasedOnPlaylist();

            Assert.Equal(new object[] { EGameMode.CaptureTheFlag, "Arena1", true, 4, 60 }, new object[] { m_context.GameMode, m_context.LevelName, m_context.TeamsEnabled, m_context.PointsLimit, m_context.TimeLimit });
            Assert.Equal(new[] { "Tank" }, m_context.AllowedVehicles);
            Assert.Equal(9f, m_context.GetMutator(MutatorType.RaceLapCount));

            m_context.SetPlaylist(ELobbyType.Event, EPlaylistType.Random);
            m_context.SetGameModeAndLevelBasedOnPlaylist();
            Assert.Equal(new object[] { EPlaylistType.Elimination, EGameMode.Elimination, "Track1", false, 6 },
                new object[] { m_context.PlayListType, m_context.GameMode, m_context.LevelName, m_context.TeamsEnabled, m_context.GetMaxPlayerCount() });
        }

        [Fact]
        public void MutatorsAreAddedClearedAndOverriddenFromTheConsole()
        {
            BootConfig.Instance.MutatorArray = new MutatorArray(1);
            BootConfig.Instance.MutatorArray[0] = new MutatorEntry { m_type = MutatorType.BombTimeLimit, m_value = 90 };
            m_context.GameMode = EGameMode.BombDelivery;
            m_context.AddMutator(MutatorType.BombPointsLimit, 3f);
            m_context.AddMutator(MutatorType.FlagTimeLimit, true);
            Assert.Equal(new[] { 3f, 1f, 1f }, new[] { m_context.GetMutator(MutatorType.BombPointsLimit), m_context.GetMutator(MutatorType.FlagTimeLimit), m_context.GetMutator(MutatorType.UltimateChargeModifier) });

            Engine.Console.Execute("mutators_add BombPointsLimit 7");
            Assert.Equal("Failed to add Mutator", Engine.Console.Execute("mutators_add Bogus 7"));

            m_context.SetupMutators(true);
            m_context.SetPropertiesBasedOnLevelType(ELevelType.Arena);
            Assert.Equal(new[] { 7f, 0f }, new[] { m_context.GetMutator(MutatorType.BombPointsLimit), m_context.GetMutator(MutatorType.FlagTimeLimit) });
            Assert.Equal(new[] { 7, 90 }, new[] { m_context.PointsLimit, m_context.TimeLimit });

            // Race settings give 3 laps.
            m_context.GameMode = EGameMode.Race;
            m_context.SetPropertiesBasedOnLevelType(ELevelType.Track);
            Assert.Equal(3, m_context.LapLimit);
            Engine.Console.Execute("mutators_add RaceLapCount 5");
            m_context.SetPropertiesBasedOnLevelType(ELevelType.Track);
            Assert.Equal(5, m_context.LapLimit);
            m_context.GameMode = EGameMode.Debug;
            m_context.SetPropertiesBasedOnLevelType(ELevelType.Debug);
            Assert.Equal(new[] { 50, 3 }, new[] { m_context.PointsLimit, m_context.LapLimit });
        }

        [Fact]
        public void LinesTypedAtTheConsoleRunOnTheFrameLoopAndTheirAnswersArePrinted()
        {
            Input.TypeText("mutators_add RaceLapCount 5\nmutators_add Bogus 7\n");
            RunFrames(1);
            Assert.Equal(5f, m_context.GetMutator(MutatorType.RaceLapCount));
            Assert.Equal(new[] { "Log: Added Mutator RaceLapCount with value 5", "Log: Failed to add Mutator" }, Log.Where(line => line.Contains("Mutator")));
        }

        [Fact]
        public void AiBackfillsToTheLimitOfTheLobbyOrMode()
        {
            (ELobbyType, EGameMode)[] matches = { (ELobbyType.Local, EGameMode.Race), (ELobbyType.Quick, EGameMode.Race), (ELobbyType.Quick, EGameMode.Elimination), (ELobbyType.Ranked, EGameMode.Race), (ELobbyType.Quick, EGameMode.Debug) };
            int[] counts = new int[matches.Length];
            for (int i = 0; i < matches.Length; i++)
            {
                m_context.StartSkirmishLobby();
                m_context.LobbyType = matches[i].Item1;
                m_context.GameMode = matches[i].Item2;
                m_context.SetupAi();
                counts[i] = Lobby.MemberCount;
            }

            Assert.Equal(new[] { 4, 12, 6, 1, 1 }, counts);
            BootConfig.Instance.RankedMatchingAlllowsAi = true;
            m_context.LobbyType = ELobbyType.Ranked;
            m_context.GameMode = EGameMode.Race;
            m_context.AllowedVehicles = new List<string> { "Tank" };
            m_context.LaunchPlaylistAsOffline();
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
            Lobby.AddNPC(3);
            m_lead.GetDAO<DAOLobby>().FELobbyGroupID = 77;
            remote.GetDAO<DAOLobby>().FELobbyGroupID = 88;
            m_context.TeamsEnabled = true;
            m_context.AllowedVehicles = new List<string> { "Buggy" };
            MatchmakingResult result = new MatchmakingResult { Groups = new List<MatchmakingGroup> { new MatchmakingGroup { GroupLobbyId = "77", Team = 2 }, new MatchmakingGroup { GroupLobbyId = "88", Team = 0 } } };

            m_context.LaunchPlaylistAsHost(result);

            Assert.Equal(new[] { TeamManager.TeamID.TeamB, TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamA, TeamManager.TeamID.TeamB }, Members(dao => dao.TeamChoice));
            Assert.Equal(new[] { 0, -1, -1, 0 }, Members(dao => dao.VehicleIndex));

            NetworkManager.singleton.isNetworkActive = true;
            m_context.LobbyType = ELobbyType.Ranked;
            m_lead.GetDAO<DAOLobby>().TeamChoice = TeamManager.TeamID.TeamA;
            m_lead.GetDAO<DAOLobby>().VehicleIndex = -1;
            m_context.LaunchPlaylistAsClient();
            Assert.Equal(ELobbyType.Debug, m_context.LobbyType);
            Assert.Equal(0, m_lead.GetDAO<DAOLobby>().VehicleIndex);
            NetworkServer.active = true;
            m_context.LobbyType = ELobbyType.Ranked;
            NetworkServer.active = false;
            Assert.Equal(ELobbyType.Ranked, m_context.LobbyType);
        }
    }
}
