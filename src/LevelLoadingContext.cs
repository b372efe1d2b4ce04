/*
 * Holds the settings for the next match (lobby type, game mode, level, lap, points and time
 * limits, teams, allowed vehicles and mutators) and assigns each lobby member a team, a vehicle
 * and a spawn slot. Most match settings live in a DAOLevelLoading owned by this object's
 * DataAccessManager, while AI flags, playlist state and the level pick list are plain fields. Each
 * Launch method runs Setup steps in a fixed order and then hands off to GameStateManager. The
 * order matters because later steps read earlier results: game mode before limits, mutators before
 * limits, AllowedVehicles before vehicle choice, and teams before spawn points. Per-member results
 * are written to each persona's DAOLobby, and the constructor publishes the object as a static
 * singleton that OnDestroy clears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Engine;
using Engine.UI;
using Engine.Audio;
using Engine.Common;
using Gameplay;
using Gameplay.Mutator;
using Multiplayer;
using Engine.DataAccessSystem;
using OnlineServices;
using OnlineServices.Contracts;
using Player;
using PlatformID = Player.PlatformID;
using UI;
using UnityEngine.Networking;
using Tutorials;

public class LevelLoadingContext : GameData
{
	/// <summary>
	/// Set by the constructor, so the most recently constructed context is the one Instance()
	/// returns; OnDestroy sets it back to null, so Instance() can return null before construction
	/// or after teardown.
	/// </summary>
	private static LevelLoadingContext s_instance = null;
	/// <summary>
	/// Set to true just before TriggerFromGame in the lap tool and tutorial battle launchers; it is
	/// exposed through LoadNext.
	/// </summary>
	private bool m_loadNext = false;
	private bool m_loadingToLevel = false;
	/// <summary>
	/// Set by StartSkirmishLobby and cleared by StopSkirmishLobby; read through IsSkirmishActive.
	/// </summary>
	private bool m_skirmishActive = false;

	private DataAccessManager m_dataManager = null;

	bool				m_hasAiMovement		= true;
	bool				m_hasAiAbilites		= true;

	private ECarSelection m_carSelection		= ECarSelection.NotSelected;
	/// <summary>
	/// Scratch list of level names, rebuilt by SetupLocalLevel and
	/// SetGameModeAndLevelBasedOnPlaylist, from which LevelName is picked at random.
	/// </summary>
	private	List<string>	m_levelList			= new List<string>();
	private bool			m_levelIsRandom		= false;
	/// <summary>
	/// Once LaunchLocalContext sets this for a solo lobby, it stays true for later launches until
	/// something resets it through HasAi.
	/// </summary>
	private bool			m_hasAi				= false;
	/// <summary>
	/// Scratch list used only inside SetupTeamsFromMatchMaking; it is cleared at the start and
	/// again partway through.
	/// </summary>
	private List<Persona>	m_teamlessPersonae	= new List<Persona>();
	private GetPlaylistsResult m_playlists = null;
	private Playlist	m_currentPlaylist	= null;
	/// <summary>
	/// Starts at Count until SetPlaylist runs; GetMaxPlayerCount treats that value like any
	/// non-Elimination type and returns 12.
	/// </summary>
	private	EPlaylistType	m_playlistType		= EPlaylistType.Count;

    /// <summary>
    /// Stays null until Initialise creates the list, so SetupVehiclesForLoading and
    /// SetupTutorialVehicleChoice, which clear it, need Initialise to have run first.
    /// </summary>
    private List<VehicleChoice> m_playerVehicles = null;

	public LevelLoadingContext()
	{
		s_instance = this;
		// The data manager receives the identity methods below as callbacks, so it sees a fixed id
		// and net id of 0, and it has authority exactly when IsHost is true.
		m_dataManager = new DataAccessManager( DataOwnerType.LevelLoadingContext, GetId, GetNetId, GetAuthority, GetPlatformId );

		m_dataManager.Initialise();
	}

	public static LevelLoadingContext Instance()
	{
		return s_instance;
	}

	public override void Initialise()
	{
        m_playerVehicles = new List<VehicleChoice>();

		// If assets are already loaded, the handler runs at once; otherwise it waits for the
		// event, and OnDestroy removes the subscription again.
		if ( GameAssetSystem.IsLoaded() )
		{
			OnGameAssetsLoaded();
		}
		else
		{
			GameAssetSystem.OnGameAssetsLoaded += OnGameAssetsLoaded;
		}

		// Registers the "mutators_add" console command, which is handled by cmdAddMutator at the
		// end of this class.
		Engine.Console.RegisterConsoleCommandHandler( "mutators_add", cmdAddMutator );
	}

	public void OnDestroy()
	{
		// Removing a handler that was never added is a no-op for C# events, so this is correct
		// whichever branch Initialise took.
		GameAssetSystem.OnGameAssetsLoaded -= OnGameAssetsLoaded;
		m_dataManager.Shutdown();
		s_instance = null;
	}

	//-------------
    // Launchers -
	//-------------

	public void OnGameAssetsLoaded()
	{
		// LaunchEmptyContext has an empty body, so asset loading alone sets nothing up; one of the
		// public Launch methods has to be called afterwards.
		LaunchEmptyContext();
	}

	public string GetName()
	{
		return "LevelLoadingContext";
	}

	public string GetId()
	{
		return GetName();
	}

	public uint GetNetId()
	{
		return 0;
	}

	public bool GetAuthority()
	{
		// Authority over the level-loading data follows IsHost, so an offline game always has
		// authority.
		return IsHost;
	}

	public string GetPlatformId()
	{
		return null;
	}

	public bool OnCloudLoaded()
	{
		return true;
	}

	public static bool IsNetworkActive
	{
		get { return NetworkManager.singleton.isNetworkActive; }
	}

	public static bool IsHost
	{
		// True when no network session is running, or when one is running and MMNetworkManager
		// reports this machine as host; only a networked client gets false.
		get { return !NetworkManager.singleton.isNetworkActive || (NetworkManager.singleton.isNetworkActive && MMNetworkManager.IsHost); }
	}

	public DataAccessManager DataManager { get { return m_dataManager; } }

	public bool LoadNext
	{
		get { return m_loadNext; }
		set { m_loadNext = value; }
	}

    public bool LoadingToLevel
    {
        get { return m_loadingToLevel; }
        set { m_loadingToLevel = value; }
    }

	public GetPlaylistsResult Playlists
	{
		get { return m_playlists; }
		set { m_playlists = value; }
	}

	public Playlist CurrentPlaylist
	{
		get { return m_currentPlaylist; }
		set { m_currentPlaylist = value; }
	}

	public EPlaylistType PlayListType
	{
		get { return m_playlistType; }
	}

	public ELobbyType LobbyType
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().LobbyType; }
		set
		{
			// Uses the same test as IsHost, so on a networked client an assignment is silently
			// dropped and the getter keeps returning whatever the DAO already holds.
			if (!NetworkManager.singleton.isNetworkActive || (NetworkManager.singleton.isNetworkActive && MMNetworkManager.IsHost))
			{
				DataManager.GetDAO<DAOLevelLoading>().LobbyType = value;
			}
		}
	}

	public EGameMode GameMode
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().GameMode; }
		set { DataManager.GetDAO<DAOLevelLoading>().GameMode = value; }
	}

	public EGameArchetype GameArchetype
	{
		// Not stored; it is derived from the current GameMode every time it is read.
		get { return Gameplay.GameMode.GetGameArchetype(GameMode); }
	}

	public bool LevelIsRandom
	{
		get { return m_levelIsRandom; }
		set { m_levelIsRandom = value; }
	}

	public string LevelName
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().LevelName; }
		set { DataManager.GetDAO<DAOLevelLoading>().LevelName = value; }
	}

	public int LapLimit
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().LapLimit; }
		// The DAO stores a short, so the cast truncates in an unchecked context: 40000 becomes
		// -25536. PointsLimit and TimeLimit follow the same rule.
		set { DataManager.GetDAO<DAOLevelLoading>().LapLimit = (short)value; }
	}

	public int PointsLimit
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().PointsLimit; }
		set { DataManager.GetDAO<DAOLevelLoading>().PointsLimit = (short)value; }
	}

	public int TimeLimit
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().TimeLimit; }
		set { DataManager.GetDAO<DAOLevelLoading>().TimeLimit = (short)value; }
	}

	public bool TeamsEnabled
	{
		get { return DataManager.GetDAO<DAOLevelLoading>().TeamsEnabled; }
		set { DataManager.GetDAO<DAOLevelLoading>().TeamsEnabled = value; }
	}

	public List<string> AllowedVehicles
	{
		// ClearAllowedVehicles and SetupAllowedVehicles call Clear and Add on the list returned
		// here, rather than assigning a new one.
		get { return DataManager.GetDAO<DAOLevelLoading>().AllowedVehicles; }
		set { DataManager.GetDAO<DAOLevelLoading>().AllowedVehicles = value; }
	}

	public string MatchmakingKey
	{
        get { return DataManager.GetDAO<DAOLevelLoading>().MatchmakingKey; }
        set { DataManager.GetDAO<DAOLevelLoading>().MatchmakingKey = value; }
	}

	public bool HasAi
	{
		get { return m_hasAi; }
		set { m_hasAi = value; }
	}

	public bool HasAiMovement
	{
		get { return m_hasAiMovement; }
		set { m_hasAiMovement = value; }
	}

	public bool HasAiAbilites
	{
		get { return m_hasAiAbilites; }
		set { m_hasAiAbilites = value; }
	}

	public ECarSelection CarSelection
	{
		get { return m_carSelection; }
		set { m_carSelection = value; }
	}

	/// Returns a list of valid vehicles and their customisation
	///  -> SetupAllowedVehicles must be called before this is used
	public List<VehicleChoice> PlayerVehicles
	{
		get { return m_playerVehicles; }
		set { m_playerVehicles = value; }
	}

	void LaunchEmptyContext()
	{
	}

	/// <summary>
	/// Builds a match around the level that is already loaded. The level type gives a first game
	/// mode and limits, and the boot config supplies mutators, the number of personae and their
	/// vehicles.
	/// </summary>
	void LaunchPreloadedContext()
	{
		LobbyType = ELobbyType.Debug;

		LevelProperties levelProperties = Engine.LevelManager.Instance().GetCurrentLevelProperties() as LevelProperties;
		// When the current level has no LevelProperties, Debug is used, which gives GameMode Debug
		// and the default limits of 50 points and 3 laps.
		ELevelType levelType = levelProperties != null ? levelProperties.LevelType : ELevelType.Debug;
		SetGameModeBasedOnLevelType(levelType);
		// Runs after the level-type mode, so any enabled gameplay layer replaces that mode and its
		// TeamsEnabled value.
		SetGameModeBasedOnLevelLayers();
		SetupAllowedVehicles( false, false );
		// Mutators must be in place before SetPropertiesBasedOnLevelType, because SetProperties
		// reads them to override the default limits.
		SetupMutators(true);
		SetPropertiesBasedOnLevelType(levelType);
		// Personae are created after the game mode is fixed, because SetupPreloadedPersonae reads
		// GameMode to decide between local players and NPCs.
		SetupPreloadedPersonae();
		SetupTeams();
		SetupInitialVehicleChoice( true, true ); // only for locals and we'll use the boot config
		SetupVehicleSpawnPoints();
		SetupVehiclesForLoading();
	}

	public void LaunchLapToolContext( bool fromGame )
	{
		LobbyType = ELobbyType.Debug;

		LapToolModule module = LapToolModule.Instance();
		ELevelType levelType = ELevelType.Track;

		// The track comes from the lap tool's current state, and the level type is forced to Track
		// whatever that level's own properties say.
		LevelName = module.CurrentState.m_trackName;

		TeamsEnabled = false;
		GameMode = EGameMode.Race;
		SetupAllowedVehicles( false, false );
		SetupMutators( true );
		SetPropertiesBasedOnLevelType( levelType );
		// Set after SetPropertiesBasedOnLevelType, so the lap tool's lap count wins over the race
		// defaults and any RaceLapCount mutator.
		LapLimit = LapToolModule.Instance().Properties.LapCount;

		// When launched outside a game, a lead persona with a DEBUG platform id and the first
		// valid input provider is created and announced to the lobby, so the later steps have at
		// least one member.
		if( !fromGame )
		{
			GameInputModule gameInputModule = GameManager.Instance().GetGameModule<GameInputModule>();
			PersonaManager personaManager = GameManager.Instance().GetGameModule<PersonaManager>();
			GameLobbyGroup lobby = personaManager.GameLobby;
			Persona lead = PersonaManager.Instance().NewLeadPersona( new PlatformID( "DEBUG" ), gameInputModule.GetFirstValidInputProvider() );

			lobby.OnNewLeadPersona( lead );
		}

		SetupTeams();
		SetupInitialVehicleChoice( false, false ); // for every player, but not from boot config (for online testing)
		SetupVehicleSpawnPoints();
		SetupVehiclesForLoading();

		if(fromGame)
		{
			// LoadNext must be set before TriggerFromGame so that whatever handles the Finished
			// transition can see that another level should load.
			LoadNext = true;
			Engine.GameStateManager.Instance().TriggerFromGame( GameStateManager.Error.Finished );
		}
	}

	public void LaunchTutorialRaceContext()
	{
		LobbyType = ELobbyType.Tutorial;
		
		TutorialProperties tutProps = TutorialModule.Instance().GetProperties();
		
		// With the lobby type set to Tutorial just above, this returns Track while the tutorial is
		// at a stage before BattleSetup, and Arena from then on.
		ELevelType levelType = GetLevelTypeBasedOnLobbyType( LobbyType );
		LevelName = tutProps.RaceTrack;
		
		SetGameModeBasedOnLevelType( levelType );
		SetupAllowedVehicles( false, false );
		SetupMutators(false);
		SetPropertiesBasedOnLevelType( levelType );
		// NPCs are back-filled to the race stage's AI count plus one before teams and vehicles are
		// set, so those steps see the full lobby.
		SetupAi();
		SetupTeams();
		// This fills PlayerVehicles from the tutorial stage, so SetupVehiclesForLoading is not run
		// after it.
		SetupTutorialVehicleChoice();
		SetupVehicleSpawnPoints();
		
		GameStateManager.Instance().TriggerToGame();
	}

	public void LaunchTutorialBattleContext( bool loadFromGame )
	{
		LobbyType = ELobbyType.Tutorial;

		TutorialProperties tutProps = TutorialModule.Instance().GetProperties();

		LevelName = tutProps.BattleArena;

		ELevelType levelType = ELevelType.Arena;
		SetGameModeBasedOnLevelType( levelType );
		// AllowedVehicles is emptied instead of filled; vehicles come only from the BattleSetup
		// stage choices.
		ClearAllowedVehicles();
		SetupMutators( false );
		SetPropertiesBasedOnLevelType( levelType );

		SetupAi();
		SetupTutorialVehicleChoice();
		SetupVehicleSpawnPoints();

		// From inside a game, it leaves through TriggerFromGame with Finished after setting
		// LoadNext; from outside, it enters the game directly.
		if( loadFromGame )
		{
			LoadNext = true;
			Engine.GameStateManager.Instance().TriggerFromGame( GameStateManager.Error.Finished );
		}
		else
		{
			GameStateManager.Instance().TriggerToGame();
		}
	}

	public void LaunchLocalContext()
	{
		// SetupLocalLevel only acts when LevelIsRandom is set; otherwise the LevelName already
		// chosen is kept.
		SetupLocalLevel();
		if ( !m_hasAi )
		{
			GameLobbyGroup group = PersonaManager.Instance().GameLobby;
			// A lobby with exactly one member turns AI on, so a solo local player still gets
			// opponents.
			m_hasAi = group.MemberCount == 1;
		}

		if ( m_hasAi )
		{
			SetupAi();
		}

		SetupTeams();
		// SetupAllowedVehicles is called without a playlist here, so every vehicle available in
		// master and not in DLC is allowed.
		SetupAllowedVehicles( GameArchetype == EGameArchetype.Battle, false );
		SetupInitialVehicleChoice( true, false ); // just for local player
		SetupVehicleSpawnPoints();
		SetupVehiclesForLoading();

		GameStateManager.Instance().TriggerToGame();
	}

	public void LaunchPlaylistAsHost(MatchmakingResult matchMakingResult)
	{
		// The host takes teams from the matchmaking result; SetupVehicleSpawnPoints then numbers
		// each member within the team it was given.
		SetupTeamsFromMatchMaking(matchMakingResult);

		SetupInitialVehicleChoice( true, false );
		SetupVehicleSpawnPoints();

		SetupVehiclesForLoading();

		GameStateManager.Instance().TriggerToGame();
	}

	public void LaunchPlaylistAsClient()
	{
		// The client does no team or spawn setup; SetupVehicleSpawnPoints acts only when IsHost,
		// so those values are not computed here.
		SetupInitialVehicleChoice( true, false );

		SetupVehiclesForLoading();

		GameStateManager.Instance().TriggerToGame();
	}

	public void LaunchPlaylistAsOffline()
	{
		// Offline playlists use the AI back-fill and round-robin teams of a local game, rather
		// than a matchmaking result.
		SetupAi();
		SetupTeams();
		SetupInitialVehicleChoice( true, false ); // just for local player
		SetupVehicleSpawnPoints();
		SetupVehiclesForLoading();

		GameStateManager.Instance().TriggerToGame();
	}

	/// <summary>
	/// Sets the playlist to currentPlaylist. Also sets the PlayListType.
	/// </summary>
	public void SetPlaylist( ELobbyType lobbyType, EPlaylistType playlistType ) 
	{
		// Enum names are lowercased to match playlist Type and SubType strings, so
		// ELobbyType.Event is compared as "event".
		var lobbyTypeValue = lobbyType.ToString().ToLower();
		var playlistTypeValue = playlistType.ToString().ToLower();

		// Cleared first, so when no playlist matches, CurrentPlaylist ends up null while
		// PlayListType still holds the requested type.
		m_currentPlaylist = null;
		m_playlistType = playlistType;

		var liveContext = Instance();
		// Reads the playlists through the singleton, and needs the Playlists result to have been
		// set beforehand.
		for( int i = 0; i < liveContext.Playlists.Playlists.Count; ++i )

		{
			var playlist = liveContext.Playlists.Playlists[i];
			if( playlist.Type == lobbyTypeValue )
			{
				// For an Event lobby, the first playlist whose Type matches is taken whatever its
				// SubType, and the requested playlistType is replaced by one derived from a random
				// game mode of that playlist.
				if( lobbyType == ELobbyType.Event )
				{
					m_currentPlaylist = playlist;

					// Random.Range with int arguments excludes the upper bound, so this picks an
					// index from 0 to Count-1; the playlist needs at least one game mode.
					EGameMode gameMode = Gameplay.GameMode.GetGameMode( m_currentPlaylist.GameModes[UnityEngine.Random.Range( 0, m_currentPlaylist.GameModes.Count )] );

					switch( gameMode )
					{
					case EGameMode.Elimination:
						m_playlistType = EPlaylistType.Elimination;
						break;
					case EGameMode.Race:
						m_playlistType = EPlaylistType.Race;
						break;
					// Every game mode other than Elimination and Race, including any other racing
					// mode, maps to the Battle playlist type.
					default:
						m_playlistType = EPlaylistType.Battle;
						break;
					}
					break;
				}
				else if( playlist.SubType == playlistTypeValue )
				{
					m_currentPlaylist = playlist;
					break;
				}
			}
		}
	}

	public ELevelType GetLevelTypeBasedOnLobbyType( ELobbyType lobbyType )
	{
		// Debug is returned for non-tutorial lobbies when the current level has no
		// LevelProperties.
		ELevelType levelType = ELevelType.Debug;

		switch( lobbyType )
		{
		// The stage ids are compared as integers, so this depends on the stages being declared in
		// tutorial order.
		case ELobbyType.Tutorial:
			// Only return Race LevelTypeProperty prior Battle Tutorial stage
			if( (int)TutorialModule.Instance().GetCurrentTutorialStageId() < (int)TutorialModule.ETutorialStage.BattleSetup )
				levelType = ELevelType.Track;
			else
				levelType = ELevelType.Arena;

			break;
		default:
			// Try to read GameMode from current level properties
			LevelProperties tmpLevelProperties = Engine.LevelManager.Instance().GetCurrentLevelProperties() as LevelProperties;

			if( tmpLevelProperties != null )
			{
				levelType = tmpLevelProperties.LevelType;
			}
		break;
		}

		return levelType;
	}

	public void SetGameModeBasedOnLevelType( ELevelType levelType )
	{
		// Level types other than these three leave TeamsEnabled and GameMode as they were.
		switch( levelType )
		{
			case ELevelType.Arena:
				// Arenas get teams, except in the tutorial, where TutorialBattle is played without
				// them.
				TeamsEnabled = LobbyType != ELobbyType.Tutorial;
				GameMode = LobbyType == ELobbyType.Tutorial ? EGameMode.TutorialBattle : EGameMode.Battle;
				break;
			case ELevelType.Track:
				TeamsEnabled = false;
				GameMode = LobbyType == ELobbyType.Tutorial ? EGameMode.TutorialRace : EGameMode.Race;
				break;
			case ELevelType.Debug:
				TeamsEnabled = false;
				GameMode = EGameMode.Debug;
				break;
		}
	}

	public void SetGameModeBasedOnLevelLayers()
	{
		LevelManager lvlManager = LevelManager.Instance();

		// Walks the integer values 0 to count-1 as layers, skipping None and MainDesign.
		for( int i = 0, count = EnumUtils.Count<LevelLayer>(); i < count; ++i )
		{
			LevelLayer curLayer = (LevelLayer) i;

			if( curLayer != LevelLayer.None
			 && curLayer != LevelLayer.MainDesign
			 && lvlManager.IsLayerEnabled( curLayer ) )
			{
				// There can be only 1 game mode per level that's based on layers. So first found forces the game mode.
				switch( curLayer )
				{
					case LevelLayer.BombDelivery:
						TeamsEnabled = true;
						GameMode = EGameMode.BombDelivery;
						break;
					case LevelLayer.Bounty:
						TeamsEnabled = true;
						GameMode = EGameMode.Bounty;
						break;
					case LevelLayer.CaptureTheFlag:
						TeamsEnabled = true;
						GameMode = EGameMode.CaptureTheFlag;
						break;
					case LevelLayer.TeamDeathmatch:
						TeamsEnabled = true;
						GameMode = EGameMode.TeamDeathmatch;
						break;
					case LevelLayer.Territories:
						TeamsEnabled = true;
						GameMode = EGameMode.Territory;
						break;
					case LevelLayer.Elimination:
						TeamsEnabled = false;
						GameMode = EGameMode.Elimination;
						break;
					case LevelLayer.Race:
						TeamsEnabled = false;
						GameMode = EGameMode.Race;
						break;
					case LevelLayer.LocalDeathmatch:
						TeamsEnabled = false;
						GameMode = EGameMode.LocalDeathmatch;
						break;
				}
				// This break leaves the loop for the first enabled layer even when that layer has
				// no case above, so a later enabled layer cannot set the mode.
				break;
			}
		}
	}

	/// <summary>
	/// First sets default limits for the archetype, then lets mutators for the current GameMode
	/// replace them. A mutator value of 0 means "keep the default": with BombPointsLimit at 0 the
	/// battle TargetScore stays, and with 30 PointsLimit becomes 30.
	/// </summary>
	public void SetProperties( EGameArchetype archetype )
	{
		// Get Current GameModeProperties
		GameModeProperties gameModeProperties = GameModeSpecificProperties.GetCurrentGameModeProperties();

		// Time / Lap Defaults based on archetype and potentially changed based on tutorial
		switch( archetype )
		{
			// DRIVING OR TUTORIAL DRIVING
		case EGameArchetype.Racing:
			// In the tutorial, only LapLimit is taken from the RaceRestart stage; TimeLimit keeps
			// its previous value, and nothing changes if the tutorial properties or that stage are
			// missing.
			if( LobbyType == ELobbyType.Tutorial )
			{
				// Lap Count
				// Get tutorial Properties
				TutorialProperties tutorialProperties = TutorialModule.Instance().GetProperties();
				TutorialStagePropertiesRaceRestart tutStagePropsRaceEnd = tutorialProperties == null ? null : tutorialProperties.GetStageProperties( TutorialModule.ETutorialStage.RaceRestart ) as TutorialStagePropertiesRaceRestart;

				if( tutStagePropsRaceEnd != null )
				{
					LapLimit = tutStagePropsRaceEnd.LapLimit;
				}
			}
			else
			{
				// Lap Count
				GameModeRaceProperties raceProperties = gameModeProperties as GameModeRaceProperties;

				// If the current game mode properties are not race properties, LapLimit and
				// TimeLimit keep their previous values.
				if( raceProperties != null )
				{
					LapLimit = raceProperties.DefaultLapCount;
					TimeLimit = raceProperties.DefaultTimeLimit;
				}
			}

				
			break;
			// BATTLE OR TUTORIAL BATTLE
		case EGameArchetype.Battle:

			// Time limits and points
			BattleModeProperties battleModeProperties = gameModeProperties as BattleModeProperties;

			if( battleModeProperties != null )
			{
				TimeLimit = battleModeProperties.TimeLimit;
				PointsLimit = battleModeProperties.TargetScore;
			}
			break;
		// Archetypes other than Racing and Battle get 50 points and 3 laps, and TimeLimit is left
		// unchanged.
		default:
			PointsLimit = 50;
			LapLimit = 3;
			break;
		}

		// GameMode overrides
		switch( GameMode )
		{
		case EGameMode.BombDelivery:
			// The float mutator is truncated toward zero, so 7.9 becomes 7, and any value between
			// -1 and 1 becomes 0 and is treated as unset.
			int bombPointsLimit = (int) GetMutator( Gameplay.Mutator.MutatorType.BombPointsLimit );
			if( bombPointsLimit != 0 )
			{
				PointsLimit = bombPointsLimit;
			}

			int bombTimeLimit = (int) GetMutator( Gameplay.Mutator.MutatorType.BombTimeLimit );
			if( bombTimeLimit != 0 )
			{
				TimeLimit = bombTimeLimit;
			}
			break;
		case EGameMode.CaptureTheFlag:
			int flagPointsLimit = (int) GetMutator( Gameplay.Mutator.MutatorType.FlagPointsLimit );
			if( flagPointsLimit != 0 )
			{
				PointsLimit = flagPointsLimit;
			}

			int flagTimeLimit = (int) GetMutator( Gameplay.Mutator.MutatorType.FlagTimeLimit );
			if( flagTimeLimit != 0 )
			{
				TimeLimit = flagTimeLimit;
			}
			break;
			// Race only overrides the lap count; the race TimeLimit default stays.
			case EGameMode.Race:
			int raceLapCount = (int)GetMutator( Gameplay.Mutator.MutatorType.RaceLapCount );
			if( raceLapCount != 0 )
			{
					LapLimit = raceLapCount;
			}
		break;
		// Game modes without a case here, such as Elimination, keep the archetype defaults
		// unchanged.
		case EGameMode.Territory:
			int ptLimit = (int)GetMutator( Gameplay.Mutator.MutatorType.TerritoryPointsLimit );
			if( ptLimit != 0 )
			{
				PointsLimit = ptLimit;
			}

			int timeLimit = (int)GetMutator( Gameplay.Mutator.MutatorType.TerritoryTimeLimit );
			if( timeLimit != 0 )
			{
				TimeLimit = timeLimit;
			}
			break;
		}
	}

	public void SetPropertiesBasedOnLevelType( ELevelType levelType )
	{
		switch( levelType )
		{
			case ELevelType.Track:
                SetProperties( EGameArchetype.Racing );
				break;
			case ELevelType.Arena:
                SetProperties( EGameArchetype.Battle );
				break;
			default:
                SetProperties( EGameArchetype.Debug );
				break;
		}
	}

	/// <summary>
	/// Needs CurrentPlaylist to be set, as SetPlaylist does. It picks the game mode, then a random
	/// level of the matching type from the playlist, and rebuilds vehicles, mutators, teams and
	/// limits for that choice.
	/// </summary>
	public void SetGameModeAndLevelBasedOnPlaylist()
	{
		if( m_currentPlaylist.Type == ELobbyType.Event.ToString().ToLower() )
		{
			// For Event playlists the mode follows the playlist type chosen in SetPlaylist, so
			// Elimination and Race are fixed and anything else is drawn from the playlist's battle
			// modes.
			switch( m_playlistType )
			{
			case EPlaylistType.Elimination:
				GameMode = EGameMode.Elimination;
				break;
			case EPlaylistType.Race:
				GameMode = EGameMode.Race;
				break;
			default:
				var battleGameModes = new List<EGameMode>();

				for( int i = 0; i < m_currentPlaylist.GameModes.Count; i++ )
				{
					EGameMode gameMode = Gameplay.GameMode.GetGameMode( m_currentPlaylist.GameModes[i] );

					if( Gameplay.GameMode.GetGameArchetype( gameMode ) == EGameArchetype.Battle )
					{
						battleGameModes.Add( gameMode );
					}
				}

				// Needs at least one battle-archetype mode in the playlist; with none, the range
				// is 0 to 0 and indexing the empty list throws.
				GameMode = battleGameModes[UnityEngine.Random.Range( 0, battleGameModes.Count )];
				break;
			}
		}
		else
		{
			GameMode = Gameplay.GameMode.GetGameMode( m_currentPlaylist.GameModes[UnityEngine.Random.Range( 0, m_currentPlaylist.GameModes.Count )] );
		}

		var gameArchetype = Gameplay.GameMode.GetGameArchetype( GameMode );
		LevelManager levelManager = LevelManager.Instance();
		m_levelList.Clear();

		var numOfValidLevels = m_currentPlaylist.Levels.Count;
		// Any archetype other than Battle is matched against Track levels.
		var levelType = gameArchetype == EGameArchetype.Battle ? ELevelType.Arena : ELevelType.Track;

		for( int i = 0; i < numOfValidLevels; ++i )
		{
			var levelPropertiesBase = levelManager.GetPropertiesByLevelName( m_currentPlaylist.Levels[i] );

			if( levelPropertiesBase != null && levelPropertiesBase is LevelProperties )
			{
				LevelProperties levelProperties = levelPropertiesBase as LevelProperties;

				// Playlist levels that are unknown, are not LevelProperties, or have the other
				// level type are dropped, and at least one must survive for the pick below.
				if( levelProperties != null && levelProperties.LevelType == levelType )
				{
					m_levelList.Add( m_currentPlaylist.Levels[i] );
				}
			}
		}

		LevelName = m_levelList[UnityEngine.Random.Range( 0, m_levelList.Count )];
		// With usePlaylist true, the allowed vehicles come from the playlist's vehicle list rather
		// than from every loaded vehicle.
		SetupAllowedVehicles( false, true );
		SetupMutators(false);
		// Teams are on exactly for battle modes here, replacing any value set earlier.
		TeamsEnabled = gameArchetype == EGameArchetype.Battle;
		SetProperties( gameArchetype );
		MatchmakingKey = Matchmaking.LastReceivedRaceKey;
	}

	public float GetMutator( Gameplay.Mutator.MutatorType mutatorType )
	{
		return DataManager.GetDAO<DAOLevelLoading>().GetMutator( mutatorType );
	}

	public void AddMutator( Gameplay.Mutator.MutatorType mutatorType, bool value )
	{
		// A bool mutator is stored as 1f or 0f, and GetMutator later reads it back as a float.
		DataManager.GetDAO<DAOLevelLoading>().AddMutator( mutatorType, value ? 1f : 0f );
	}

	public void AddMutator( Gameplay.Mutator.MutatorType mutatorType, float value)
	{
		DataManager.GetDAO<DAOLevelLoading>().AddMutator( mutatorType, value );
	}

	public void ClearMutators()
	{
		DataManager.GetDAO<DAOLevelLoading>().ClearMutators();
	}

	/// <summary>
	/// Mutators are rebuilt from nothing: playlist mutators first, then boot config entries when
	/// useBootConfig is set.
	/// </summary>
	public void SetupMutators(bool useBootConfig)
	{
		ClearMutators();

		if( m_currentPlaylist != null )
		{
			var numberOfMutators = m_currentPlaylist.Mutators.Count;

			for( int i = 0; i < numberOfMutators; ++i )
			{
				var mutator = m_currentPlaylist.Mutators[i];

				try
				{
					// Enum.Parse throws for a name that is not a MutatorType, and the empty catch
					// skips that entry, so unknown playlist mutators are ignored without any
					// message.
					MutatorType mutatorType = (MutatorType)Enum.Parse( typeof( MutatorType ), mutator.Name );

					// Entries whose first parameter has no value are skipped as well.
					if( mutator.Parameter1.HasValue ) // this should always exist
					{
						AddMutator( mutatorType, (float)mutator.Parameter1.Value );
					}
				}
				catch (Exception)
				{
				}
			}
		}

		// overrides after the playlist mutators
		if( useBootConfig )
		{
			// check bootconfig
			MutatorArray bootConfigMutators = BootConfig.Instance.MutatorArray;

			for( int i = 0, count = bootConfigMutators.Length; i < count; ++i )
			{
				MutatorEntry currentMutator = bootConfigMutators[i];

				AddMutator( currentMutator.m_type, currentMutator.m_value );
			}
		}
	}

	public void ClearAllowedVehicles()
	{
		AllowedVehicles.Clear();
	}

	/// <summary>
	/// Only vehicles available in master and not in DLC are allowed. forBattleSkirmish does not
	/// affect the result; usePlaylist needs CurrentPlaylist to be set.
	/// </summary>
	public void SetupAllowedVehicles( bool forBattleSkirmish, bool usePlaylist )
	{
		ClearAllowedVehicles();
		VehicleLoaderModule vehicleLoaderModule = VehicleLoaderModule.Instance();

        if( usePlaylist )
        {
            List<string> playlistVehicles = m_currentPlaylist.Vehicles;

            for( int i = 0, count = playlistVehicles.Count; i < count; ++i )
            {
                // Playlist vehicle names that do not resolve to properties are dropped, and the
                // name stored is the properties object's name, not the playlist string.
                VehicleProperties prefabVehicleProperties = vehicleLoaderModule.GetVehicleProperties( playlistVehicles[i] );

                if( prefabVehicleProperties != null && prefabVehicleProperties.AvailableInMaster
                    && !prefabVehicleProperties.AvailableInDLC )
                {
                    AllowedVehicles.Add( prefabVehicleProperties.name );
                }
            }
        }
        else
        {
            for( int i = 0, count = vehicleLoaderModule.GetVehicleCount(); i < count; ++i )
            {
                VehicleProperties prefabVehicleProperties = vehicleLoaderModule.GetVehicleProperties( i );

                if( prefabVehicleProperties != null && prefabVehicleProperties.AvailableInMaster
                    && !prefabVehicleProperties.AvailableInDLC )
                {
                    AllowedVehicles.Add( prefabVehicleProperties.name );
                }
            }
        }
	}

	/// <summary>
	/// Picks a random level compatible with the current game mode among levels available in master
	/// and shown in the UI, and only when LevelIsRandom is set.
	/// </summary>
	public void SetupLocalLevel()
	{
		if ( !m_levelIsRandom )
			return;

		m_levelList.Clear();
		LevelManager levelManager = LevelManager.Instance();
		int numOfLevels = levelManager.GetLevelCount();
		int numOfValidLevels = 0;
		// The compatible level type comes from the singleton's GameMode, so GameMode must be
		// chosen before this runs.
		var levelType = Gameplay.GameMode.GetCompatibleLevelType( LevelLoadingContext.Instance().GameMode );

		for( int i = 0; i < numOfLevels; ++i )
		{
			var validLevel = false;
			var levelPropertiesBase = levelManager.GetLevelPropertiesAt( i );

			if( levelPropertiesBase != null && levelPropertiesBase is LevelProperties )
			{
				LevelProperties levelProperties = levelPropertiesBase as LevelProperties;

				if( levelProperties != null && levelProperties.LevelType == levelType && levelProperties.AvailableInMaster && levelProperties.AvailableInUi )
				{
					validLevel = true;
				}
			}

			if( validLevel == true )
			{
				var name = levelManager.GetLevelAt( i ).name;
				m_levelList.Add( name );
				numOfValidLevels++;
			}
		}

		// numOfValidLevels always equals m_levelList.Count here, and at least one level must
		// qualify or indexing the empty list throws.
		LevelName = m_levelList[UnityEngine.Random.Range( 0, numOfValidLevels )];
	}

	/// <summary>
	/// Creates one persona per boot config vehicle: index 0 becomes the local lead, and the others
	/// become DEBUG local personae in LocalDeathmatch or NPCs otherwise, each with LobbyIndex equal
	/// to its position. The lobby is activated at the end.
	/// </summary>
	void SetupPreloadedPersonae()
	{
		GameInputModule inputModule = GameManager.Instance().GetGameModule<GameInputModule>();
		PersonaManager    pm = GameManager.Instance().GetGameModule<PersonaManager>();

		StringArray vehiclesToLoad = BootConfig.Instance.VehiclesToLoad;
		int vehicleCount = vehiclesToLoad.Length;
		PlatformID platformId = PersonaManager.ConstructLocalLeadPlatformId();

		// An empty boot config vehicle list still creates the lead persona, so the lobby never
		// starts empty.
		if ( vehicleCount == 0 )
		{
			pm.NewLeadPersona( platformId, inputModule.GetFirstValidInputProvider() );
		}
		else
		{
			GameLobbyGroup group = pm.GameLobby;
			for ( int i = 0; i < vehicleCount; i++ )
			{
				Persona persona = null;
				if ( i == 0 )
				{
					pm.NewLeadPersona( platformId, inputModule.GetFirstValidInputProvider() );
				}
                else if( GameMode == EGameMode.LocalDeathmatch )
                {
                    persona = pm.NewLocalPersona(new PlatformID("DEBUG"), null, -1);
                    group.AddLobbyMember( persona, false /*local*/ );
                    persona.GetDAO<DAOLobby>().LobbyIndex = (byte) i;
                }
				else
				{
					persona = group.AddNPC( i );
					persona.GetDAO<DAOLobby>().LobbyIndex = (byte) i;
				}
			}
		}

		pm.GameLobby.ActivateLobby( null, 0, false );
	}

	/// <summary>
	/// Gives each member, or only local ones when onlyLocalPersonae is set, a uniformly random
	/// allowed vehicle and resets its locked index to -1. useBootConfig does not affect the result.
	/// </summary>
	public void SetupInitialVehicleChoice( bool onlyLocalPersonae, bool useBootConfig )
	{
		PersonaManager pm = PersonaManager.Instance();
		GameLobbyGroup group = pm.GameLobby;
		for ( int i=0, count=group.MemberCount; i < count; ++i )
		{
			Persona current = group.GetMemberByArrayIndex( i );
			if ( onlyLocalPersonae && !current.IsLocal )
				continue;

			DAOLobby currDAO = current.GetDAO<DAOLobby>();

			int numAllowedVEhicles = AllowedVehicles.Count;
			// Needs a non-empty AllowedVehicles; with zero entries, Range returns 0 and indexing
			// the empty list throws.
			int choice = UnityEngine.Random.Range( 0, numAllowedVEhicles );
			int choosenIndex = 0;
			VehicleLoaderModule.Instance().GetVehicleIndex( AllowedVehicles[choice], out choosenIndex );

			currDAO.VehicleIndex = choosenIndex;
			currDAO.VehicleLockedIndex = -1;

			// The vehicle-selection signal is raised per member right after the DAO is changed.
			current.TriggerSignalSync( DataAccessPropertyFlags.NetworkSignal_VehicleSelection, false );
		}
	}

	/// <summary>
	/// Host only: gives each NPC the vehicle least used so far on its own team, so AI picks spread
	/// across the allowed cars. Unlike player choices, the locked index is set equal to the chosen
	/// vehicle.
	/// </summary>
	public void SetupAiVehicleChoice()
	{
		if ( IsHost )
		{
			// randomise the AI vehicle choice
			GameLobbyGroup group = PersonaManager.Instance().GameLobby;
			int numAllVehicles = VehicleLoaderModule.Instance().GetVehicleCount();
			bool[] availableVehicles = new bool[numAllVehicles];
			int numAllowed = AllowedVehicles.Count;
			for ( int i = 0; i < numAllVehicles; ++i )
			{
				VehicleProperties vehicle = VehicleLoaderModule.Instance().GetVehicleProperties( i );
				availableVehicles[i] = false;
				// A vehicle qualifies when it is in master and not DLC; in battle it must also
				// allow skirmish auto-selection, and when AllowedVehicles is non-empty its
				// VehicleName must appear there.
				if ( vehicle.AvailableInMaster && !vehicle.AvailableInDLC )
				{
					if( GameArchetype != EGameArchetype.Battle || vehicle.AvailableInSkirmishAuto )
					{
						if ( numAllowed == 0 )
						{
							availableVehicles[i] = true;
						}
						else
						{
							for ( int j = 0; j < numAllowed; ++j )
							{
								if ( vehicle.VehicleName == AllowedVehicles[j] )
								{
									availableVehicles[i] = true;
								}
							}
						}
					}
				}
			}

			int numAvailable = 0;
			for ( int i = 0; i < numAllVehicles; ++i )
			{
				if ( availableVehicles[i] )
				{
					numAvailable++;
				}
			}
			// If the filters leave nothing, every master, non-DLC vehicle becomes available,
			// ignoring the skirmish flag and the allowed list.
			if ( numAvailable == 0 )
			{
				// some fallbacks for setups that don't support selectintg all cars e.g. no dlc for skirmish
				for ( int i = 0; i < numAllVehicles; ++i )
				{
					VehicleProperties vehicle = VehicleLoaderModule.Instance().GetVehicleProperties( i );
					availableVehicles[i] = false;
					if ( vehicle.AvailableInMaster && !vehicle.AvailableInDLC )
					{
						availableVehicles[i] = true;
					}
				}
			}

			int[] vehicleUsageCountTeamA = new int[numAllVehicles];
			int[] vehicleUsageCountTeamB = new int[numAllVehicles];
			for ( int i = 0; i < group.MemberCount; ++i )
			{
				Persona currentPersona = group.GetMemberByArrayIndex( i );
				if ( !currentPersona.IsNPC )
					continue;

				DAOLobby currentDAO = currentPersona.GetDAO<DAOLobby>();

				for ( int j = 0; j < numAllVehicles; ++j )
				{
					vehicleUsageCountTeamA[j] = 0;
					vehicleUsageCountTeamB[j] = 0;
				}

				// Only members earlier in array order are counted, humans and NPCs alike. Without
				// teams every use lands in the team A counts, so all members share one tally.
				for ( int j = 0; j < i; ++j )
				{
					Persona otherPersona = group.GetMemberByArrayIndex( j );
					DAOLobby otherDAO = otherPersona.GetDAO<DAOLobby>();
					int otherId = -1;
					if ( otherDAO.VehicleIndex >= 0 && otherDAO.VehicleIndex < numAllVehicles )
					{
						otherId = otherDAO.VehicleIndex;
					}

					if ( otherId != -1 )
					{
						if ( TeamsEnabled )
						{
							if ( otherDAO.TeamChoice == TeamManager.TeamID.TeamA )
							{
								vehicleUsageCountTeamA[otherId]++;
							}
							else
							{
								vehicleUsageCountTeamB[otherId]++;
							}
						}
						else
						{
							vehicleUsageCountTeamA[otherId]++;
						}
					}
				}

				// Starts above any count an earlier member could give. Example: vehicles X, Y and
				// Z are available, and earlier team A members used X twice, Y once and Z never;
				// the minimum is 0, so Z is the only candidate.
				int minUsageTeamA = numAllVehicles + 1;
				int minUsageTeamB = numAllVehicles + 1;
				for ( int j = 0; j < numAllVehicles; ++j )
				{
					if ( availableVehicles[j] )
					{
						if ( vehicleUsageCountTeamA[j] < minUsageTeamA )
						{
							minUsageTeamA = vehicleUsageCountTeamA[j];
						}
						if ( vehicleUsageCountTeamB[j] < minUsageTeamB )
						{
							minUsageTeamB = vehicleUsageCountTeamB[j];
						}
					}
				}

				List<int> leastUsedCarIndices = new List<int>();
				// Team A is team choice 0; any other team value reads the team B counts.
				if ( !TeamsEnabled || (int)currentDAO.TeamChoice == 0 )
				{
					for ( int j = 0; j < numAllVehicles; ++j )
					{
						if ( availableVehicles[j] && vehicleUsageCountTeamA[j] == minUsageTeamA )
						{
							leastUsedCarIndices.Add( j );
						}
					}
				}
				else
				{
					for ( int j = 0; j < numAllVehicles; ++j )
					{
						if ( availableVehicles[j] && vehicleUsageCountTeamB[j] == minUsageTeamB )
						{
							leastUsedCarIndices.Add( j );
						}
					}
				}
				// If nothing matched the minimum, for instance when every available vehicle's
				// count exceeds the starting value, any available vehicle may be chosen.
				if ( leastUsedCarIndices.Count == 0 )
				{
					for ( int j = 0; j < numAllVehicles; ++j )
					{
						if ( availableVehicles[j] )
						{
							leastUsedCarIndices.Add( j );
						}
					}
				}

				currentDAO.VehicleIndex = leastUsedCarIndices[UnityEngine.Random.Range( 0, leastUsedCarIndices.Count )];
				currentDAO.VehicleLockedIndex = currentDAO.VehicleIndex;

				currentPersona.TriggerSignalSync( DataAccessPropertyFlags.NetworkSignal_VehicleSelection, false );
			}
		}
	}

	/// <summary>
	/// Takes fixed vehicles from the tutorial stage: the local lead gets the player choice and
	/// every other member, in array order, the next AI choice. Stages other than RaceSetup,
	/// BattleSetup and HaveFun leave both choices null.
	/// </summary>
	public void SetupTutorialVehicleChoice()
	{
		VehicleChoice                playerVehicleChoice     = null;
		VehicleChoiceArray           otherVehicleChoices     = null;
		TutorialModule.ETutorialStage currentTutorialStageId = TutorialModule.Instance().GetCurrentTutorialStageId();
		TutorialProperties tutProps = TutorialModule.Instance().GetProperties();

		switch( currentTutorialStageId )
		{
			case TutorialModule.ETutorialStage.RaceSetup:
				TutorialStagePropertiesRaceSetup raceStage = tutProps.GetStageProperties( TutorialModule.ETutorialStage.RaceSetup ) as TutorialStagePropertiesRaceSetup;
				if (raceStage != null )
				{
					playerVehicleChoice = raceStage.PlayerVehicleChoice;
					otherVehicleChoices = raceStage.AiVehicleChoices;
				}
				break;
			case TutorialModule.ETutorialStage.BattleSetup:
			case TutorialModule.ETutorialStage.HaveFun:
				// HaveFun reuses the BattleSetup stage's vehicle choices.
				TutorialStagePropertiesBattleSetup battleStage = tutProps.GetStageProperties( TutorialModule.ETutorialStage.BattleSetup ) as TutorialStagePropertiesBattleSetup;
				if (battleStage != null)
				{
					playerVehicleChoice = battleStage.PlayerVehicleChoice;
					otherVehicleChoices = battleStage.AiVehicleChoices;
				}
				break;
			default:
				break;
		}

		int index = 0;

		PersonaManager pm = PersonaManager.Instance();
		GameLobbyGroup group = pm.GameLobby;
		for ( int i = 0, count = group.MemberCount; i < count; ++i )
		{
			Persona current = group.GetMemberByArrayIndex( i );

			VehicleChoice vehicleChoice = playerVehicleChoice;
			if ( !current.IsLocalLead )
			{
				// The stage needs at least as many AI choices as there are non-lead members.
				vehicleChoice = otherVehicleChoices[index++];
			}

			DAOLobby currDAO = current.GetDAO<DAOLobby>();
			// The index is written straight into the DAO field through out, and no selection
			// signal is raised here.
			VehicleLoaderModule.Instance().GetVehicleIndex( vehicleChoice.VehicleName, out currDAO.VehicleIndex );
			currDAO.VehicleLockedIndex = -1;
		}

		// PlayerVehicles becomes the player choice followed by every AI choice in stage order,
		// rather than one entry per allowed vehicle.
		m_playerVehicles.Clear();
		m_playerVehicles.Add( playerVehicleChoice );
		for (int i = 0, count = otherVehicleChoices.Length; i < count; ++i)
		{
			m_playerVehicles.Add( otherVehicleChoices[i] );
		}
	}

	public void SetupAi()
	{
		// Nothing is back-filled when the matchmaking UI does not allow single player.
		if (UiMatchmaking.Instance().GetAllowSinglePlayer() )
		{
			// if someone went into custom matchmaking and changed this to false, leave it be
			// otherwise override to locked value from game mode or allow as is
			int numPlayersMax = 0;
			
			// Local lobbies fill to 4. Online, the listed team and race modes fill to 12, tutorial
			// modes to their stage's AI count plus one, and Elimination to 6; any other mode gets
			// 0, which adds no NPCs.
			if ( LobbyType == ELobbyType.Local )
			{
				numPlayersMax = 4;
			}
			else
			{
				switch ( GameMode )
				{
				case EGameMode.Race:
				case EGameMode.TeamDeathmatch:
				case EGameMode.KingOfTheHill:
				case EGameMode.CaptureTheFlag:
				case EGameMode.Bounty:
				case EGameMode.BombDelivery:
				case EGameMode.Territory:
					numPlayersMax = 12;
					break;
				case EGameMode.TutorialBattle:
					TutorialModule.ETutorialStage stageType = TutorialModule.ETutorialStage.BattleSetup;
					TutorialProperties tutProps = TutorialModule.Instance().GetProperties();
					TutorialStagePropertiesBattleSetup battleSetup = tutProps.GetStageProperties( stageType ) as TutorialStagePropertiesBattleSetup;
					if ( battleSetup != null )
					{
						numPlayersMax = battleSetup.AiVehicleChoices.Length + 1;
					}
					break;
				case EGameMode.TutorialRace:
					TutorialModule.ETutorialStage raceStageType = TutorialModule.ETutorialStage.RaceSetup;
					TutorialProperties tutorialProperties = TutorialModule.Instance().GetProperties();
					TutorialStagePropertiesRaceSetup raceSetup = tutorialProperties.GetStageProperties( raceStageType ) as TutorialStagePropertiesRaceSetup;
					if ( raceSetup != null )
					{
						numPlayersMax = raceSetup.AiVehicleChoices.Length + 1;
					}
					break;
				case EGameMode.Elimination:
					numPlayersMax = 6;
					break;
				}
			}
			
			BackFillWithAIForTotalNumPlayers( numPlayersMax );
		}
	}

	public void BackFillWithAIForTotalNumPlayers( int totalNumPlayersRequired )
	{
		PersonaManager personaMan = GameManager.Instance().GetGameModule<PersonaManager>();
		GameLobbyGroup lobby = personaMan.GameLobby;

		// A target at or below the current member count gives zero or fewer NPCs, and the loop
		// adds none. Example: a target of 12 with 3 members adds 9 NPCs.
		int numNPCsRequired = totalNumPlayersRequired - lobby.MemberCount;

		int firstEmptyIndex = lobby.MemberCount;
		for ( int i = 0; i < numNPCsRequired; ++i )
		{
			// Local lobbies reuse the lobby's next free index; otherwise NPCs take consecutive
			// indices after the current members, here 3 to 11.
			int npcIndex = (LobbyType == ELobbyType.Local) ? lobby.GetNextAvailableLobbyIndex() : firstEmptyIndex + i;
			Persona npc = lobby.AddNPC( npcIndex );
			npc.GetDAO<DAOLobby>().LobbyIndex = (byte) npcIndex;
		}
	}

	public void SetupTeams()
	{
		// Round-robin: member i goes to team i % numTeams, so with two teams and five members the
		// teams are 0, 1, 0, 1, 0; with teams off everyone is team 0.
		int numTeams = TeamsEnabled ? TeamManager.GetNumTeams() : 1;

		int curTeam = 0;
		PersonaManager pm = PersonaManager.Instance();
		GameLobbyGroup group = pm.GameLobby;
		for ( int i = 0, count = group.MemberCount; i < count; ++i )
		{
			Persona current = group.GetMemberByArrayIndex( i );
			DAOLobby currentDao = current.GetDAO<DAOLobby>();
			
			curTeam = i % numTeams;
			currentDao.TeamChoice = (TeamManager.TeamID) curTeam;
		}
	}

	/// <summary>
	/// With teams on, humans are placed from the matchmaking groups, unmatched humans go to the
	/// smaller team, and NPCs then fill whichever team is smaller. With teams off, everyone goes to
	/// team A.
	/// </summary>
	public void SetupTeamsFromMatchMaking(MatchmakingResult matchMakingResult)
	{
		if ( TeamsEnabled )
		{
			// Counts two teams only, index 0 for A and 1 for B.
			int[] teamSize = new int[2];
			PersonaManager pm = PersonaManager.Instance();
			GameLobbyGroup group = pm.GameLobby;

			m_teamlessPersonae.Clear();

			// set the human personae
			for ( int i=0, count = group.MemberCount; i < count; ++i )
			{
				Persona current = group.GetMemberByArrayIndex( i );
				DAOLobby currentDAO = current.GetDAO<DAOLobby>();

				// Humans are matched by comparing their lobby group id as a string against each
				// group's GroupLobbyId.
				string id = currentDAO.FELobbyGroupID.ToString();
				int team = 0;
				if ( !current.IsNPC )
				{
					bool groupFound = false;
					for( int j = 0, numGroups = matchMakingResult.Groups.Count; j < numGroups; ++j )
					{
						if( id == matchMakingResult.Groups[j].GroupLobbyId )
						{
							// Matchmaking teams are numbered from 1, so team 1 becomes 0 and team
							// 2 becomes 1; 0 or negative values clamp to team A.
							team = Mathf.Max( matchMakingResult.Groups[j].Team - 1, 0 );
							groupFound = true;
							break;
						}
					}

					if ( groupFound )
					{
						currentDAO.TeamChoice = (TeamManager.TeamID)team;
						teamSize[team]++;
					}
					else
					{
						// if we can't find the group, they must be on a team. just give them a default assignment
						// according to game mode
						m_teamlessPersonae.Add( current );
					}
				}
			}

			// if the macthmaking result was borked, it may be missing some personae ... default to the opposite of the team
			// with the least people (A or B) i.e. lets the AI fit in
			for ( int i = 0, count = m_teamlessPersonae.Count; i < count; ++i )
			{
				int team = 0;
				Persona teamless = m_teamlessPersonae[i];
				DAOLobby teamlessDAO = teamless.GetDAO<DAOLobby>();

				team = 0; // first pass : AIs get balanced off at the end
				// B is chosen only when strictly smaller, so ties go to A.
				if ( teamSize[1] < teamSize[0] )
				{
					team = 1;
				}
				teamlessDAO.TeamChoice = (TeamManager.TeamID)team;
				teamSize[team]++;
			}

			// now fill the gaps with bots
			m_teamlessPersonae.Clear();

			// set the personae
			for ( int i = 0, count = group.MemberCount; i < count; ++i )
			{
				Persona current = group.GetMemberByArrayIndex( i );
				DAOLobby currentDAO = current.GetDAO<DAOLobby>();

				// The team is worked out for every member but applied only to NPCs, and each NPC's
				// assignment updates the counts for the next. Example: 3 in A and 1 in B gives
				// NPCs B, B, then A on the tie, then B.
				int team = 0; // first pass : AIs get balanced off at the end
				if ( teamSize[1] < teamSize[0] )
				{
					team = 1;
				}
				if ( current.IsNPC )
				{
					currentDAO.TeamChoice = (TeamManager.TeamID)team;
					teamSize[team]++;
				}
			}
		}
		else
		{
			PersonaManager pm = PersonaManager.Instance();
			GameLobbyGroup group = pm.GameLobby;

			// set the personae -- everyone on the same team
			for ( int i = 0, count = group.MemberCount; i < count; ++i )
			{
				Persona current = group.GetMemberByArrayIndex( i );
				DAOLobby currentDAO = current.GetDAO<DAOLobby>();

				currentDAO.TeamChoice = TeamManager.TeamID.TeamA;
			}
		}
	}

	public void SetupVehicleSpawnPoints()
	{
		// Host only. Each member's SpawnIndex is its position within its own team in array order:
		// teams A, B, A give 0, 0, 1.
		if ( IsHost )
		{
			int[] teamPLacement = null;
			int[] teamSize = new int[2];

			PersonaManager pm = PersonaManager.Instance();
			GameLobbyGroup group = pm.GameLobby;
			int numParticipants = group.MemberCount;
			for ( int i = 0; i < numParticipants; ++i )
			{
				Persona current = group.GetMemberByArrayIndex( i );
				DAOLobby currentDAO = current.GetDAO<DAOLobby>();
				// TeamChoice indexes a two-element array, so it must be team A or B; the byte cast
				// wraps above 255.
				currentDAO.SpawnIndex = (byte) teamSize[(int) currentDAO.TeamChoice]++;
			}

			// select a random spawn point for elimination spawn points
			bool eliminationStyleGameMode = (GameMode == EGameMode.Elimination);
			// In Elimination, the per-team numbers are replaced by a random permutation of 0 to
			// n-1 over all members, ignoring teams.
			if ( eliminationStyleGameMode )
			{
				teamPLacement = new int[numParticipants];

				// set the spawn points
				for ( int i = 0; i < numParticipants; i++ )
				{
					teamPLacement[i] = i;
				}

				GenericUtils.Shuffle( teamPLacement );

				for ( int i = 0; i < numParticipants; i++ )
				{
					Persona current = group.GetMemberByArrayIndex( i );
					DAOLobby currentDAO = current.GetDAO<DAOLobby>();
					currentDAO.SpawnIndex = (byte) teamPLacement[i];
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds PlayerVehicles with one entry per allowed vehicle, in AllowedVehicles order,
	/// customised from the local lead persona's customisation and unlocks. This needs a local lead
	/// persona, and an empty allowed list gives an empty result.
	/// </summary>
	public void SetupVehiclesForLoading()
	{
		m_playerVehicles.Clear();
		PersonaManager pm = PersonaManager.Instance();
		Persona localPersona = pm.LocalLeadPersona;
		DAOPlayerCustomisation daoCust = localPersona.GetDAO<DAOPlayerCustomisation>();
		DAOPlayerUnlocks daoUnlocks = localPersona.GetDAO<DAOPlayerUnlocks>();
		
		
		for( int i = 0, count = AllowedVehicles.Count; i < count; ++i )
		{
			VehicleProperties vehicle = VehicleLoaderModule.Instance().GetVehicleProperties( AllowedVehicles[i] );
			
			VehicleChoice vc = daoCust.GetVehicleCustomisation( vehicle, daoUnlocks );
			m_playerVehicles.Add( vc );
		}
	}

	public LevelProperties GetLevelProperties()
	{
		// Returns null when the level name is unknown or its properties are not LevelProperties.
		return LevelManager.Instance().GetPropertiesByLevelName( LevelName ) as LevelProperties;
	}

	/// <summary>
	/// Returns false only while the chosen loading image is still streaming; it returns true when
	/// there are no level properties, no image path, or the item is not in the Loading state.
	/// </summary>
	public bool GetLevelImageLoaded()
	{
		LevelProperties lvlProps = GetLevelProperties();
		
		if( lvlProps != null )
		{
			bool loaded = false;
			
			if( GameMode == EGameMode.BombDelivery && !string.IsNullOrEmpty( lvlProps.LoadingBombImagePath.Path ) )
			{
				UiStreamLoader.Item item = EngineUiModule.Instance().StreamLoader.Get( lvlProps.LoadingBombImagePath.Path );
				if( item.m_state == UiStreamLoader.Item.EState.Loading )
				{
					return false;
				}
				
				loaded = true;
			}
			
			// In GameMode.BombDelivery, lvlProps.LoadingBombImagePath only gets preloaded if this code is run a 2nd time.
			// To preload lvlProps.LoadingBombImagePath, lvlProps.LoadingImagePath should be ready. -> Let it run.
			if( !loaded && !string.IsNullOrEmpty( lvlProps.LoadingImagePath.Path ) )
			{
				UiStreamLoader.Item item = EngineUiModule.Instance().StreamLoader.Get( lvlProps.LoadingImagePath.Path );
				if( item.m_state == UiStreamLoader.Item.EState.Loading )
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Chooses the image the same way as GetLevelImageLoaded, the bomb image in BombDelivery when
	/// it has a path and the generic one otherwise, and returns null when there are no properties
	/// or no path.
	/// </summary>
	public UiStreamLoader.Item GetLevelImageItem()
	{
		UiStreamLoader.Item item = null;
		LevelProperties lvlProps = GetLevelProperties();

		if( lvlProps != null )
		{
			bool found = false;
			if( GameMode == EGameMode.BombDelivery && !string.IsNullOrEmpty( lvlProps.LoadingBombImagePath.Path ) )
			{
				item = EngineUiModule.Instance().StreamLoader.Get( lvlProps.LoadingBombImagePath.Path );
				found = true;
			}

			if( !found && !string.IsNullOrEmpty( lvlProps.LoadingImagePath.Path ) )
			{
				item = EngineUiModule.Instance().StreamLoader.Get( lvlProps.LoadingImagePath.Path );
			}
		}

		return item;
	}

	/// <summary>
	/// Local lobbies allow 4 players. Otherwise an Elimination playlist allows 6 and any other
	/// playlist type allows 12, the same numbers SetupAi uses, though keyed on playlist type rather
	/// than game mode.
	/// </summary>
	public int GetMaxPlayerCount()
	{
		int retPlayerCount = 0;

		if( LobbyType == ELobbyType.Local )
		{
			retPlayerCount = 4;
		}
		else
		{
			switch( PlayListType )
			{
				case EPlaylistType.Elimination:
					retPlayerCount += 6;
					break;
				default:
					retPlayerCount += 12;
					break;
			}
		}

		return retPlayerCount;
	}

	public bool IsSkirmishActive()
	{
		return m_skirmishActive;
	}

	public void StartSkirmishLobby()
	{
		m_skirmishActive = true;

		PersonaManager pm = PersonaManager.Instance();
		GameLobbyGroup lobby = pm.GameLobby;

		// An active lobby is shut down first, so starting a skirmish always begins with a freshly
		// activated lobby.
		if( lobby.IsActive )
		{
			lobby.ShutdownLobby( null );
		}

		lobby.ActivateLobby( null, 0, false );
	}

	public void StopSkirmishLobby()
	{
		PersonaManager pm = PersonaManager.Instance();
		GameLobbyGroup lobby = pm.GameLobby;
		// Besides shutting the lobby down, this drops local input providers and returns input to
		// single player.
		lobby.ShutdownLobby( null );

		pm.ClearLocalInputProviders();
		GameInputModule.Instance().SetInputType( GameInputModule.eInputType.SinglePlayer );

		m_skirmishActive = false;
	}

	/// <summary>
	/// Expects exactly two arguments: a MutatorType name and a float, for example "RaceLapCount"
	/// and "5". The value is stored through AddOverrideMutator rather than AddMutator, and
	/// float.Parse uses the current culture's decimal separator.
	/// </summary>
	public string cmdAddMutator( string[] args )
	{
		if ( args.Length != 2 )
			return "Invalid parameters";

		try
		{
			Gameplay.Mutator.MutatorType mut = (Gameplay.Mutator.MutatorType)Enum.Parse( typeof ( Gameplay.Mutator.MutatorType ), args[0] );
			float value = float.Parse( args[1] );

			DataManager.GetDAO<DAOLevelLoading>().AddOverrideMutator( mut, value );
			return string.Format( "Added Mutator {0} with value {1}", mut, value );
		}
		catch ( Exception )
		{
			return string.Format( "Failed to add Mutator" );
		}
	}
}
