using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module of the lap tool, a debug tool that times laps on a track: its settings and
    /// the state of the run (the track being timed).
    /// </summary>
    public class LapToolModule : MonoBehaviour
    {
        public class State
        {
            /// <summary>
            /// The level name of the track being timed.
            /// </summary>
            public string m_trackName;
        }

        private static LapToolModule s_instance = null;

        private readonly State m_currentState = new State();

        public static LapToolModule Instance()
        {
            return s_instance;
        }

        public State CurrentState { get { return m_currentState; } }

        public LapToolProperties Properties
        {
            get { return GameAssetSystem.GetAsset<LapToolProperties>(); }
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
