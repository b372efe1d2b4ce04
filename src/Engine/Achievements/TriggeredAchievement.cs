namespace Engine.Achievements
{
    /// <summary>
    /// One trigger of an achievement for a player.
    /// </summary>
    public struct TriggeredAchievement
    {
        public AchievementMonitor Monitor;
        public int Value;

        /// <summary>
        /// The named achievement the trigger stands for, or null for the monitor's own.
        /// </summary>
        public string BespokeAchievementName;
    }
}
