using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// The tutorial race's restart: the number of laps the tutorial race is run over.
    /// </summary>
    public class TutorialStagePropertiesRaceRestart : TutorialStageProperties
    {
        [SerializeField, Tooltip("The number of laps of the tutorial race")]
        private int m_lapLimit = 1;

        public int LapLimit { get { return m_lapLimit; } }
    }
}
