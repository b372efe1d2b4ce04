using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Applies new enabled state to any NavMeshObstacles on the specified object
    /// </summary>
    [Serializable]
    public class GDActionChangeNavMeshObstacleState : GDAction
    {
        //Private editable variables
        #region SerialisedVariables
        /// <summary>
        /// The object to turn the NavMeshObstacles on or off for
        /// </summary>
        [SerializeField, Tooltip("The object to turn the NavMeshObstacles on or off for")]
        private GDObjectSelectorAny m_affectedObject;

        /// <summary>
        /// Should it carve
        /// </summary>
        [SerializeField, Tooltip("Should it carve")]
        private bool m_navMeshObstacleOn = false;
        #endregion

        public override void Execute(ref GDContext context)
        {
            List<GDObject> affectedObjects = context.SelectObjects(m_affectedObject);

            for (int objectIndex = 0; objectIndex < affectedObjects.Count; ++objectIndex)
            {

                GDObject obj = affectedObjects[objectIndex];
                // Covers obstacles on child objects too. Enabling and carving always switch
                // together.
                NavMeshObstacle[] obstacles = obj.GetComponentsInChildren<NavMeshObstacle>();
                for (int navMeshIndex = 0; navMeshIndex < obstacles.Length; ++navMeshIndex)
                {
                    obstacles[navMeshIndex].enabled = m_navMeshObstacleOn;
                    obstacles[navMeshIndex].carving = m_navMeshObstacleOn;
                }
            }
            context.ReleaseSelectedObjects(affectedObjects);
        }
    }
}
