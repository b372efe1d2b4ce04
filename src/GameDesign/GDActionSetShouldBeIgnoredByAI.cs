/*
 * Adds the context's Self vehicle to the AI manager's ignored vehicles, or removes it, according
 * to a single flag.
 */
using Engine;
using AI;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionSetShouldBeIgnoredByAI : GDAction
    {
        [Tooltip("Whether the vehicle should be added or removed from the list of Vehicles to ignore")]
        [SerializeField]
        private bool m_shouldBeIgnored = true;

        public override void Execute(ref GDContext context)
        {
            if (m_shouldBeIgnored)
            {
                // Only context.Self is affected, and the action has no selector. Self is cast with
                // as.
                AIManager.Instance().SetupVehicleToBeIgnored(context.Self as GDVehicleObject);
            }
            else
            {
                AIManager.Instance().RemoveVehicleFromIgnoredVehicles(context.Self as GDVehicleObject);
            }
        }
    }
}
