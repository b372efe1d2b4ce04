/*
 * Adds the context's Self vehicle to the AI manager's avoided vehicles, or removes it, according
 * to a single flag.
 */
using Engine;
using AI;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionSetShouldBeAvoidedByAI : GDAction
    {
        [SerializeField]
        [Tooltip("Whether the vehicle should be added or removed from the list of Vehicles to avoid")]
        private bool m_shouldBeAvoided = true;

        public override void Execute(ref GDContext context)
        {
            if (m_shouldBeAvoided)
            {
                // Only context.Self is affected, and the action has no selector. Self is cast with
                // as.
                AIManager.Instance().SetupVehicleToBeAvoided(context.Self as GDVehicleObject);
            }
            else
            {
                AIManager.Instance().RemoveVehicleFromAvoidedVehicles(context.Self as GDVehicleObject);
            }
        }
    }
}
