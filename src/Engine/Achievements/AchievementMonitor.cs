using UnityEngine;

namespace Engine.Achievements
{
    /// <summary>
    /// An achievement that game design triggers, as a design asset.
    /// </summary>
    public class AchievementMonitor : ScriptableObject
    {
    }
}
