#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    [Serializable]
    public class GDActionChangeOffMeshLinksState : GDAction
    {
        //Private editable variables
        #region SerialisedVariables
        /// <summary>
        /// The object to turn the NavMeshObstacles on or off for
        /// </summary>
        [SerializeField, Tooltip("The object to turn the NavMeshObstacles on or off for")]
        private GDObjectSelectorAny m_affectedObject;

        /// <summary>
        /// Should they be available
        /// </summary>
        [SerializeField, Tooltip("Should they be available")]
        private bool m_navMeshLinksOn = false;

        /// <summary>
        /// New Cost Override
        /// </summary>
        [SerializeField, Tooltip("New Cost Override")]
        private float m_newCostOverride = -1.0f;

        #endregion


        public override void Execute(ref GDContext context)
        {
            List<GDObject> affectedObjects = context.SelectObjects(m_affectedObject);

            for (int objectIndex = 0; objectIndex < affectedObjects.Count; ++objectIndex)
            {
                GDContraptionObject contraptionObject = affectedObjects[objectIndex] as GDContraptionObject;
                if (contraptionObject != null)
                {
                    OffMeshLink[] offMeshLinks = contraptionObject.GetComponentsInChildren<OffMeshLink>();
                    for (int linkIndex = 0; linkIndex < offMeshLinks.Length; ++linkIndex)
                    {
                        offMeshLinks[linkIndex].activated = m_navMeshLinksOn;
                        offMeshLinks[linkIndex].costOverride = m_newCostOverride;
                    }
                }
            }
            context.ReleaseSelectedObjects(affectedObjects);
        }

        private void OnInspectorGUI()
        {
#if UNITY_EDITOR
            EditorGUILayout.LabelField("The NavMeshLinks affected by this action");
#endif
        }
    }
}
