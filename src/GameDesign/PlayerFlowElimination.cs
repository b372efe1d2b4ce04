using Engine;
using Gameplay;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The player flow of elimination: an entrant whose vehicle is wrecked during a round waits to
    /// come back at the next. Its weight in the shared camera follows its rank (the mode's ranked
    /// camera weights), smoothed at the mode's smoothing speed.
    /// </summary>
    public class PlayerFlowElimination : PlayerFlowDefault
    {
        private float m_cameraWeight = 1.0f;

        public PlayerFlowElimination(GDPlayerFlowComponent component) : base(component)
        {
            RegisterState(EPlayerFlowState.EliminationRespawning, new PlayerFlowStateEliminationRespawning(this));
        }

        public float GetCameraWeight()
        {
            return m_cameraWeight;
        }

        public override void Update()
        {
            base.Update();
            LevelFlowElimination levelFlow = LevelFlow.Instance() as LevelFlowElimination;
            GameModeEliminationProperties properties = GameModeSpecificProperties.GetCurrentGameModeProperties() as GameModeEliminationProperties;
            if (levelFlow == null || properties == null)
            {
                return;
            }
            int rank = levelFlow.GetLocalEntrantRank(Entrant);
            // Ranks the designers gave no weight keep the neutral weight of 1.
            float targetWeight = rank < properties.RankedCameraWeights.Count ? properties.RankedCameraWeights[rank] : 1.0f;
            m_cameraWeight = Tween.FramerateCompensatedTween(m_cameraWeight, targetWeight, properties.CameraWeightSmoothingSpeed, Time.deltaTime);
        }

        protected override EPlayerFlowState SelectState(ELevelFlowState levelState)
        {
            EPlayerFlowState state = base.SelectState(levelState);
            GDVehicleObject vehicle = Entrant.Vehicle;
            if (state == EPlayerFlowState.Playing && vehicle != null && vehicle.IsDestroyed)
            {
                return EPlayerFlowState.EliminationRespawning;
            }
            return state;
        }
    }
}
