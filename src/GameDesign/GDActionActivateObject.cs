/*
 * Sets the status of each selected object to Active, then hands the selection list back to the
 * context. When m_applyToRemoteObjects is false, objects that are not locally controlled are
 * skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Activate the corresponding game object based on the status provided.
    /// </summary>
    public class GDActionActivateObject : GDAction
    {
        [SerializeField,Tooltip("The objects to activate")]
        private GDObjectSelectorAny m_objectToActivate;

        [SerializeField,Tooltip("Whether this action will be executed if the affected object is not locally controlled")]
        private bool                m_applyToRemoteObjects              = true;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> objectsToActivate        = context.SelectObjects(m_objectToActivate);

            for (int objectIndex = 0; objectIndex < objectsToActivate.Count; ++objectIndex)
            {
                GDObject    objectToActivate        = objectsToActivate[objectIndex];

                // With the flag true every selected object is activated; with it false only
                // locally controlled ones are.
                if (m_applyToRemoteObjects || objectToActivate.IsLocallyControlled)
                    objectToActivate.SetStatus(GDObjectStatus.Active, ref context);
            }
            context.ReleaseSelectedObjects(objectsToActivate);
        }
    }
}
