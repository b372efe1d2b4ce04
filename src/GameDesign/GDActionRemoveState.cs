/*
 * Deactivates one state on each object chosen by the selector, passing the Gameplay removal mode
 * and the configured remote-affect flags to DeactivateState. The selection list is returned to the
 * context afterwards.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionRemoveState : GDAction
    {
        [Tooltip("The object(s) to remove the state of")]
        [SerializeField]
        private GDObjectSelectorAny m_affectedObject = GDObjectSelectorAny.CurrentObject;

        [StateNameOnly]
        [Tooltip("The state to remove")]
        [SerializeField]
        private GDState m_state = null;

        /// <summary>
        /// When false, only objects that are locally controlled are affected.
        /// </summary>
        [Tooltip("Whether this action will be executed if the affected object is not locally controlled")]
        [SerializeField]
        private bool m_applyToRemoteObjects = true;


        [Tooltip("Selects how the state is applied (or not) if the source/target are local/remote")]
        [SerializeField]
        [EnumFlags]
        private GDRemoteAffectMode m_affectMode = GDConstants.DefaultRemoteAffectMode;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> list = context.SelectObjects(m_affectedObject);

            for (int i = 0; i < list.Count; ++i)
            {
                GDObject go = list[i];

                // With m_applyToRemoteObjects true every selected object is passed on, and the
                // affect-mode flags still go to DeactivateState to choose what happens for local
                // or remote sources and targets.
                if (m_applyToRemoteObjects || go.IsLocallyControlled)
                {
                    go.DeactivateState(m_state, GDRemoveStateMode.Gameplay, m_affectMode, ref context);
                }
            }

            context.ReleaseSelectedObjects(list);
        }
    }
}
