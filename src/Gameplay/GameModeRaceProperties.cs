using System;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// Race settings: the lap count and time limit a race starts with.
    /// </summary>
    [Serializable]
    public class GameModeRaceProperties : GameModeProperties
    {
        [SerializeField, Tooltip("The number of laps of a race")]
        protected int m_defaultLapCount = 3;

        [SerializeField, Tooltip("The time limit of a race in seconds; 0 for none")]
        protected int m_defaultTimeLimit = 0;

        public int DefaultLapCount { get { return m_defaultLapCount; } }
        public int DefaultTimeLimit { get { return m_defaultTimeLimit; } }
    }
}
