using System;
using UnityEngine;

namespace GameDesign
{
    using Engine;

    /// <summary>
    /// An action that executes a list of actions if(and only if) a set of conditions are met.
    /// </summary>
    [Serializable]
    public class GDActionConditional : GDAction
    {

        //Private editable variables
        #region SerialisedVariables
        [SerializeField,Tooltip("The conditions that need to be met for the action to be executed"),ExtendedArrayColour(0xFFF8CC)]
        private GDConditionArray    m_conditions                = new GDConditionArray(0);

        [SerializeField,Tooltip("The actions that get triggered if the condition is true"),ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray       m_actions                   = new GDActionArray(0);

        [SerializeField,Tooltip("The actions that get triggered if the condition is not true"),ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray       m_elseActions               = new GDActionArray(0);
        #endregion

        public override void Execute(ref GDContext context)
        {
            // The else actions run when any condition fails. DebugDraw leaves them out.
            if (m_conditions.AreFulfilled(ref context))
            {
                m_actions.Execute(ref context);
            }
            else
            {
                m_elseActions.Execute(ref context);
            }
        }

        /// <summary>
        /// Draw debug information.
        /// </summary>
        /// <param name="context">Context in which this object is acting</param>
        public override void DebugDraw(ref GDContext context)
        {
            base.DebugDraw(ref context);
            m_conditions.DebugDraw(ref context);
            m_actions.DebugDraw(ref context);
        }
    }
}
