/*
 * Switches each selected contraption state machine to a state that has a name. The name is hashed
 * in OnEnable, and Execute passes only that hash to SetStateMachineState.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionSetContraptionStateMachineState : GDAction
    {
        [Tooltip("The contraption to affect")]
        [SerializeField]
        private GDObjectSelectorAny m_affectedObject = GDObjectSelectorAny.CurrentObject;

        [SerializeField]
        [Tooltip("The name of the state to set")]
        private string m_state = string.Empty;


        /// <summary>
        /// Stays 0 until OnEnable runs. It is recomputed on each enable, so a changed m_state only
        /// takes effect after the next OnEnable.
        /// </summary>
        private int m_stateHash = 0;
        public string State
        {
            get { return m_state; }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            m_stateHash = HashUtils.HashString(m_state);
        }

        public override void Execute(ref GDContext context)
        {
            List<GDObject> list = context.SelectObjects(m_affectedObject);

            for (int i = 0; i < list.Count; ++i)
            {
                // Selected objects are cast with as, so the selector is expected to pick
                // contraption state machine objects.
                GDContraptionStateMachineObject go = list[i] as GDContraptionStateMachineObject;

                go.SetStateMachineState(m_stateHash, ref context);
            }

            context.ReleaseSelectedObjects(list);
        }
    }
}
