/*
 * Acts on each selected object that passes the remote-control check and whose owner vehicle is AI
 * controlled. It either switches the vehicle's battle AI into its fleeing locomotion state or
 * tells the current locomotion state to return to its previous one. The AI is reached through
 * Context.Owner.Vehicle.VehicleAI, and its AILogic is cast to VehicleAILogicBattle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    [Serializable]
    public class GDActionApplyAIState : GDAction
    {
        public enum AIStates
        {
            Fleeing,
            ReturnToPreviousState
        }
    
        //Private editable members
        #region SerialisedMembers

        [SerializeField,Tooltip("The object to apply the state to.")]
        private GDObjectSelectorAny m_affectedObject;

        [SerializeField,Tooltip("Which ai state to apply")]
        private AIStates m_state = AIStates.Fleeing;

        [SerializeField,Tooltip("Whether this action will be executed if the affected object is not locally controlled")]
        private bool m_applyToRemoteObjects = true;

        /// <summary>
        /// Read only in the Fleeing case, where it is passed to the flee state's Setup.
        /// </summary>
        [SerializeField,Tooltip("Whether the state being set can be overwritten by other actions before being set to ReturnToPreviousState (Is not applicable on ReturnToPreviousState)")]
        private bool m_canStateBeOverwritten = true;

        #endregion

        public override void Execute(ref GDContext context)
        {
            List<GDObject> affectedObjects     = context.SelectObjects(m_affectedObject);

            for (int objectIndex = 0; objectIndex < affectedObjects.Count; ++objectIndex)
            {
                GDObject affectedObject         = affectedObjects[objectIndex];
                if (m_applyToRemoteObjects || affectedObject.IsLocallyControlled)
                {
                    // Objects whose vehicle is not AI controlled are skipped without any change.
                    if (affectedObject.Context.Owner.Vehicle.VehicleAI.IsAIControlled)
                    {
                        VehicleAILogicBattle vehicleLogic = affectedObject.Context.Owner.Vehicle.VehicleAI.AILogic as VehicleAILogicBattle;
                        switch (m_state)
                        {
                            case AIStates.Fleeing :
                                // Setup receives the locomotion state that was active before the
                                // switch, so it must run before ChangeLocomotionState. Swapping
                                // these two lines would hand Setup the flee state itself.
                                vehicleLogic.LocStateFleeing.Setup(vehicleLogic.LocomotionState, m_canStateBeOverwritten);
                                vehicleLogic.ChangeLocomotionState(vehicleLogic.LocStateFleeing, false);
                                break;
                            case AIStates.ReturnToPreviousState:
                                vehicleLogic.LocomotionState.ReturnToPreviousState();
                                break;
                        }
                    }
                }

            }
            context.ReleaseSelectedObjects(affectedObjects);
        }
    }
}
