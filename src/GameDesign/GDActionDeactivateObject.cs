/*
 * Sets the status of each selected object to Inactive, then hands the selection list back to the
 * context. When m_applyToRemoteObjects is false, objects that are not locally controlled are
 * skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Deactivate the corresponding game object.
    /// </summary>
    public class GDActionDeactivateObject : GDAction
    {
        [SerializeField,Tooltip("The object to deactivate")]
        private GDObjectSelectorAny m_objectToDeactivate;

        [SerializeField,Tooltip("Whether this action will be executed if the affected object is not locally controlled")]
        private bool                m_applyToRemoteObjects              = true;


        public override void Execute(ref GDContext context)
        {
            List<GDObject> objectsToDeactivate        = context.SelectObjects(m_objectToDeactivate);

            for (int objectIndex = 0; objectIndex < objectsToDeactivate.Count; ++objectIndex)
            {
                GDObject    objectToDeactivate        = objectsToDeactivate[objectIndex];

                // With the flag true every selected object is deactivated; with it false only
                // locally controlled ones are.
                if (m_applyToRemoteObjects || objectToDeactivate.IsLocallyControlled)
                    objectToDeactivate.SetStatus(GDObjectStatus.Inactive, ref context);
            }
            context.ReleaseSelectedObjects(objectsToDeactivate);
        }
    }
}
