using System;

namespace Gameplay
{
    /// <summary>
    /// What the game modes have in common: the archetype each belongs to, the kind of level it is
    /// played on, and the mode a playlist names.
    /// </summary>
    public static class GameMode
    {
        /// <summary>
        /// Race, the tutorial race, the pursuit race and elimination drive laps on tracks; the debug mode (and no
        /// mode) is the debug archetype; every other mode is fought in an arena.
        /// </summary>
        public static EGameArchetype GetGameArchetype(EGameMode gameMode)
        {
            switch (gameMode)
            {
                case EGameMode.Race:
                case EGameMode.TutorialRace:
                case EGameMode.HotPursuitRace:
                case EGameMode.Elimination:
                    return EGameArchetype.Racing;
                case EGameMode.Debug:
                case EGameMode.Invalid:
                    return EGameArchetype.Debug;
                default:
                    return EGameArchetype.Battle;
            }
        }

        /// <summary>
        /// The mode of a playlist entry: the mode's name in any letter case; Invalid for a name
        /// that is not a mode.
        /// </summary>
        public static EGameMode GetGameMode(string playlistName)
        {
            string[] names = Enum.GetNames(typeof(EGameMode));
            for (int i = 0; i < names.Length; ++i)
            {
                if (string.Equals(names[i], playlistName, StringComparison.OrdinalIgnoreCase))
                {
                    return (EGameMode)Enum.Parse(typeof(EGameMode), names[i]);
                }
            }
            return EGameMode.Invalid;
        }

        /// <summary>
        /// The kind of level the mode is played on: tracks for the racing archetype, arenas for
        /// battle, debug levels otherwise.
        /// </summary>
        public static ELevelType GetCompatibleLevelType(EGameMode gameMode)
        {
            switch (GetGameArchetype(gameMode))
            {
                case EGameArchetype.Racing:
                    return ELevelType.Track;
                case EGameArchetype.Battle:
                    return ELevelType.Arena;
                default:
                    return ELevelType.Debug;
            }
        }
    }
}
