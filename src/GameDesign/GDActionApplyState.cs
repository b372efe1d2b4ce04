using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    using System;
    using Engine;

    /// <summary>
    /// An action that applies a state to one or more objects. A state is any state that is not a GDStateDamageProducer.
    /// </summary>
    /// <example> This action can be used when fire nades hit a soldier,
    /// which is to apply a burning state to the soldier. Examples of states include:
    /// <list type="bullet">
    /// <item><description> Shockwave push </description></item>
    /// <item><description> Electrocution </description></item>
    /// <item><description> Poisoning </description></item>
    /// </list>
    /// </example>
    [Serializable]
    public class GDActionApplyState : GDAction
    {
        //protected variables
        #region ProtectedVariables
        /// <summary>
        /// The object to apply the state to.
        /// </summary>
        [SerializeField, Tooltip("The object to apply the state to.")]
        protected GDObjectSelectorAny m_affectedObject;

        /// <summary>
        /// Which state to apply
        /// </summary>
        [SerializeField, Tooltip("Which state to apply"), StateNameOnly]
        protected GDState m_state;

        /// <summary>
        /// Action called if/when the state is actually applied. 
        /// 
        /// 'Self' is the object that calls this action, 'Current Target' is set to the object the state is applied to
        /// </summary>
        [SerializeField, Tooltip("Action called if/when the state is actually applied. 'Self' is the object that calls this action, 'Current Target' is set to the object the state is applied to")]
        protected GDAction m_onStateApplied;

        /// <summary>
        /// Action called if/when the state is actually removed.
        /// 
        /// 'Self' is the object that called this action, 'Current Target' is set to the object the state is applied to and 'Current Aggressor' is set to the object responsible for removing the state.
        /// </summary>
        [SerializeField, Tooltip("Action called if/when the state is actually removed. 'Self' is the object that called this action, 'Current Target' is set to the object the state is applied to and 'Current Aggressor' is set to the object responsible for removing the state.")]
        protected GDAction m_onStateStops;

        /// <summary>
        /// Whether this action will be executed if the affected object is not locally controlled.
        /// Note that this will also affect any state that is being applied through a master/linked relationship
        /// </summary>
        [SerializeField, Tooltip("Whether this action will be executed if the affected object is not locally controlled")]
        protected bool m_applyToRemoteObjects = true;

        /// <summary>
        /// Selects how the state is applied (or not) if the source/target are local/remote
        /// </summary>
        [SerializeField, Tooltip("Selects how the state is applied (or not) if the source/target are local/remote"), EnumFlags]
        protected GDRemoteAffectMode m_affectMode = GDConstants.DefaultRemoteAffectMode;

        #endregion  

        /// <summary>
        /// Each selected object gets the state with the caller's context; the callbacks are passed
        /// through to run when the state starts and stops.
        /// </summary>
        public override void Execute(ref GDContext context)
        {
            List<GDObject> affectedObjects     = context.SelectObjects(m_affectedObject);

            for (int objectIndex = 0; objectIndex < affectedObjects.Count; ++objectIndex)
            {
                GDObject affectedObject         = affectedObjects[objectIndex];
                if (m_applyToRemoteObjects || affectedObject.IsLocallyControlled)
                {
                    affectedObject.ActivateState(m_state, m_affectMode, ref context, m_onStateApplied, m_onStateStops);
                }

            }
            context.ReleaseSelectedObjects(affectedObjects);
        }
    }
}
