using Gameplay;
using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// The tutorial battle's setup: the vehicle the player drives and those of the AI players, one
    /// AI player per choice.
    /// </summary>
    public class TutorialStagePropertiesBattleSetup : TutorialStageProperties
    {
        [SerializeField]
        private VehicleChoice m_playerVehicleChoice;

        [SerializeField]
        private VehicleChoiceArray m_aiVehicleChoices = new VehicleChoiceArray(0);

        public VehicleChoice PlayerVehicleChoice { get { return m_playerVehicleChoice; } }
        public VehicleChoiceArray AiVehicleChoices { get { return m_aiVehicleChoices; } }
    }
}
