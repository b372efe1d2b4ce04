using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// An action that applies a proxy state, this allows a state to be applied as if it were set by another object.
    /// </summary>
    /// <example> This action can be used in the following scenario:
    /// A GDActionApplyProxiedState is executed from within the Catapult.powerup file which applies the AimingCatapult.action file to the Squidger object.
    /// The effect of this is that the Squidger object will encounter an error when attempting to aim, unless the Squidger object has local vehicle control.
    /// This is because the AimingCatapult.state is being applied to the squidger with the Catapult object as the context.
    /// The Catapults parameters                    falls to 0 over time as it is using the proxied context
    /// The Squidgers aiming speed                  rises to 1 over time as it is owned by the Catapult context
    /// </example>
    [Serializable]
    public class GDActionApplyProxiedState : GDActionApplyState
    {
        /// <summary>
        /// The object that applies the state, this will be the owner of the state within the targets context. 
        /// 
        /// Specifically the downloaded context that is returned from the object is the context of the affector.
        /// </summary>
        [SerializeField, Tooltip("The object that applies the state")]
        private GDObjectSelectorSingle m_affectorObject;

        /// <summary>
        /// Applies the state with the affector's context instead of the caller's, so the affector
        /// becomes the state's owner. Nothing happens if no affector is selected.
        /// </summary>
        public override void Execute(ref GDContext context)
        {
            GDObject affector                                   = context.SelectObject(m_affectorObject);

            if (affector != null)
            {
                List<GDObject> affectedObjects                  = context.SelectObjects(m_affectedObject);
                // This is a copy of the affector's context, shared by every affected object in the
                // loop below.
                GDContext proxyContext                          = affector.Context;

                for (int objectIndex = 0; objectIndex < affectedObjects.Count; ++objectIndex)
                {
                    GDObject    affectedObject                  = affectedObjects[objectIndex];
                    if (m_applyToRemoteObjects || affectedObject.IsLocallyControlled)
                    {
                        affectedObject.ActivateState(m_state, m_affectMode, ref proxyContext, m_onStateApplied, m_onStateStops);
                    }


                }
                context.ReleaseSelectedObjects(affectedObjects);
            }
        }
    }
}
