using AI;
using Gameplay;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The AI of a vehicle. A vehicle the AI drives gets the logic of the level's kind when it
    /// wakes: racing in a race, battle otherwise.
    /// </summary>
    public class GDVehicleAIComponent : GDComponent
    {
        [SerializeField]
        private bool m_isAIControlled;

        private VehicleAILogic m_aiLogic;

        /// <summary>
        /// Whether the AI drives the vehicle (an NPC's), rather than a player; set before it wakes.
        /// </summary>
        public bool IsAIControlled { get { return m_isAIControlled; } set { m_isAIControlled = value; } }

        /// <summary>
        /// The driving logic; null for a vehicle the AI does not drive.
        /// </summary>
        public VehicleAILogic AILogic { get { return m_aiLogic; } }

        /// <summary>
        /// Whether the AI is driving the vehicle now (it has its logic).
        /// </summary>
        public bool IsBeingActivelyControlled { get { return m_isAIControlled && m_aiLogic != null; } }

        public AIManager.CTFRole CTFRole { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (m_isAIControlled)
            {
                AIManager manager = AIManager.Instance();
                bool race = manager == null || manager.GameMode == EGameMode.Race;
                m_aiLogic = race ? (VehicleAILogic)new VehicleAILogicRace() : new VehicleAILogicBattle();
            }
        }
    }
}
