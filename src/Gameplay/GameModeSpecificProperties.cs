using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The settings of every game mode, one entry per mode; the current one is that of the mode
    /// the match setup holds. Modes without settings of their own share the battle settings.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Game Mode Properties", LoadAtStartup = true)]
    public class GameModeSpecificProperties : ScriptableObject
    {
        [SerializeField]
        private GameModeRaceProperties m_race = new GameModeRaceProperties();
        [SerializeField]
        private GameModeRaceProperties m_tutorialRace = new GameModeRaceProperties();
        [SerializeField]
        private GameModeRaceProperties m_hotPursuitRace = new GameModeRaceProperties();
        [SerializeField]
        private BattleModeProperties m_battle = new BattleModeProperties();
        [SerializeField]
        private BattleModeProperties m_tutorialBattle = new BattleModeProperties();
        [SerializeField]
        private BattleModeProperties m_teamDeathmatch = new BattleModeProperties();
        [SerializeField]
        private BattleModeProperties m_territory = new BattleModeProperties();
        [SerializeField]
        private GameModeBombDeliveryProperties m_bombDelivery = new GameModeBombDeliveryProperties();
        [SerializeField]
        private GameModeBountyProperties m_bounty = new GameModeBountyProperties();
        [SerializeField]
        private GameModeCaptureTheFlagProperties m_captureTheFlag = new GameModeCaptureTheFlagProperties();
        [SerializeField]
        private GameModeKingOfTheHillProperties m_kingOfTheHill = new GameModeKingOfTheHillProperties();
        [SerializeField]
        private GameModeLocalDeathmatchProperties m_localDeathmatch = new GameModeLocalDeathmatchProperties();
        [SerializeField]
        private GameModeEliminationProperties m_elimination = new GameModeEliminationProperties();
        [SerializeField]
        private GameModeDebugProperties m_debug = new GameModeDebugProperties();

        /// <summary>
        /// The settings of the mode the match setup holds; null without a match setup or a mode.
        /// </summary>
        public static GameModeProperties GetCurrentGameModeProperties()
        {
            LevelLoadingContext context = LevelLoadingContext.Instance();
            if (context == null)
            {
                return null;
            }
            return GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(context.GameMode);
        }

        /// <summary>
        /// The settings of that mode; null for no mode.
        /// </summary>
        public GameModeProperties GetProperties(EGameMode gameMode)
        {
            switch (gameMode)
            {
                case EGameMode.Race: return m_race;
                case EGameMode.TutorialRace: return m_tutorialRace;
                case EGameMode.HotPursuitRace: return m_hotPursuitRace;
                case EGameMode.Battle: return m_battle;
                case EGameMode.TutorialBattle: return m_tutorialBattle;
                case EGameMode.TeamDeathmatch: return m_teamDeathmatch;
                case EGameMode.Territory: return m_territory;
                case EGameMode.BombDelivery: return m_bombDelivery;
                case EGameMode.Bounty: return m_bounty;
                case EGameMode.CaptureTheFlag: return m_captureTheFlag;
                case EGameMode.KingOfTheHill: return m_kingOfTheHill;
                case EGameMode.LocalDeathmatch: return m_localDeathmatch;
                case EGameMode.Elimination: return m_elimination;
                case EGameMode.Debug: return m_debug;
                default: return null;
            }
        }

        /// <summary>
        /// Once loaded, each mode builds the data it derives from its settings.
        /// </summary>
        void OnEnable()
        {
            foreach (EGameMode gameMode in System.Enum.GetValues(typeof(EGameMode)))
            {
                GameModeProperties properties = GetProperties(gameMode);
                if (properties != null)
                {
                    properties.OnEnable();
                }
            }
        }
    }
}
