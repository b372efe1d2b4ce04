namespace Engine.Achievements
{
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
