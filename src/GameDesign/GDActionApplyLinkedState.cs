using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Applies a master/linked proxy state to the target of this state.
    /// 
    /// This is not restricted to one master/linked application and therefore allows actions etc to applied to the target via a sub state.
    /// </summary>
    /// <example> This action can be applied in the following fashion:
    /// <list number="bullet">
    /// <item> A DOT result of catapult</item>
    /// </list>
    /// </example>
    [Serializable]
    public class GDActionApplyLinkedState : GDAction
    {
        /// <summary>
        /// The linked master state to use
        /// </summary>
        [SerializeField,Tooltip("Which state to apply"), StateNameOnly]
        protected GDStateLinkedMaster m_state;

        /// <summary>
        /// The object to apply the state to. 
        /// 
        /// Note this will be changed to Current Target for all subsequent actions.
        /// 
        /// </summary>
        [SerializeField, Tooltip("The object to apply the state to.")]
        protected GDObjectSelectorSingle m_linkedTarget = GDObjectSelectorSingle.CurrentTarget;

        
        /// <summary>
        /// Activates the state on Self with CurrentTarget pointing at the linked target, so the
        /// linked master state can reach that object. Nothing happens if no target is selected.
        /// </summary>
        public override void Execute(ref GDContext context)
        {
            GDObject linkTarget                                 = context.SelectObject(m_linkedTarget);
            if (linkTarget != null)
            {
                GDObject currentTarget                          = context.CurrentTarget;
                context.CurrentTarget                           = linkTarget;

                // LocalAffectsLocal is fixed here, and this action runs no applied or stopped
                // callbacks.
                context.Self.ActivateState(m_state, GDRemoteAffectMode.LocalAffectsLocal, ref context, null, null);

                context.CurrentTarget                           = currentTarget;
            }
        }
    }
}
