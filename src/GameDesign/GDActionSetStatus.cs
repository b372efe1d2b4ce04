/*
 * Applies a status change to each selected object by passing the status, the change type and the
 * remote-affect flags to SetStatus. Objects that are not locally controlled can be skipped. The
 * selection list is returned to the context afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;
using Engine;

namespace GameDesign
{
    public class GDActionSetStatus : GDAction
    {
        /// <summary>
        /// Data serialized under the name m_objectToDestroy still loads into this field.
        /// </summary>
        [FormerlySerializedAs("m_objectToDestroy")]
        [SerializeField]
        [Tooltip("The object to change")]
        private GDObjectSelectorAny     m_object = GDObjectSelectorAny.CurrentObject;

        [SerializeField]
        [Tooltip("The type of status change")]
        private GDStatusChangeType      m_statusChangeType = GDStatusChangeType.SetStatic;

        [SerializeField]
        [Tooltip("The status to set the object to")]
        private GDObjectStatus          m_status = GDObjectStatus.Destroyed;

        [SerializeField]
        [Tooltip("Whether this action will be executed if the affected object is not locally controlled")]
        private bool                    m_applyToRemoteObjects = true;

        [SerializeField]
        [Tooltip("Selects how the state is applied (or not) if the source/target are local/remote")]
        [EnumFlags]
        protected GDRemoteAffectMode    m_affectMode = GDConstants.DefaultRemoteAffectMode;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> list = context.SelectObjects(m_object);

            for (int i = 0; i < list.Count; ++i)
            {
                GDObject go = list[i];

                if (m_applyToRemoteObjects || go.IsLocallyControlled)
                {
                    // The same status, change type and affect mode are applied to every object
                    // that passes the filter.
                    go.SetStatus(m_status, m_statusChangeType, m_affectMode, ref context);
                }
            }

            context.ReleaseSelectedObjects(list);
        }
    }
}
