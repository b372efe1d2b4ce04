using Gameplay;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// An elimination entrant wrecked in the round, waiting to come back: it comes back where the
    /// best-ranked vehicle still in play is.
    /// </summary>
    public class PlayerFlowStateEliminationRespawning : PlayerFlowState
    {
        public PlayerFlowStateEliminationRespawning(PlayerFlow playerFlow) : base(playerFlow)
        {
        }

        /// <summary>
        /// False when no vehicle is in play (the position is left as it was).
        /// </summary>
        public bool GetRespawnPosition(ref Vector3 position)
        {
            LevelFlowElimination levelFlow = LevelFlow.Instance() as LevelFlowElimination;
            GDVehicleObject leader = levelFlow != null ? levelFlow.GetLeadingVehicleInPlay() : null;
            if (leader == null)
            {
                return false;
            }
            position = leader.CachedPosition;
            return true;
        }
    }
}
