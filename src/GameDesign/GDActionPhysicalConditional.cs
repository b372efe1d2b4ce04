/*
 * Chooses between two lists of physical actions by checking a condition array once against the
 * context. The main list runs when the conditions hold and the else list runs when they don't.
 * Both lists get the same context by reference, so changes made by the chosen actions reach the
 * caller.
 */
using UnityEngine;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionPhysicalConditional : GDPhysicalAction
    {

        [SerializeField, Tooltip("The conditions that need to be met for the action to be executed"), Engine.ExtendedArrayColour(0xFFF8CC)]
        private GDConditionArray m_conditions = new GDConditionArray();

        [SerializeField, Tooltip("The actions that get triggered if the condition is true"), Engine.ExtendedArrayColour(0x9BDDDB)]
        private GDPhysicalActionArray m_actions = new GDPhysicalActionArray();

        [SerializeField, Tooltip("The actions that get triggered if the condition is not true"), Engine.ExtendedArrayColour(0x9BDDDB)]
        private GDPhysicalActionArray m_elseActions = new GDPhysicalActionArray();


        public override void Execute(ref GDContext context)
        {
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
        /// Draws the base, the conditions and the main actions; the else actions are not drawn
        /// here.
        /// </summary>
        public override void DebugDraw(ref GDContext context)
        {
            base.DebugDraw(ref context);

            m_conditions.DebugDraw(ref context);
            m_actions.DebugDraw(ref context);
        }
    }
}
