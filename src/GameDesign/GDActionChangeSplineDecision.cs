using System;
using UnityEngine;
using Engine;

namespace GameDesign
{
    using System;

    /// <summary>
    /// An action that controls the decision point in level design
    /// </summary>
    [Serializable]
    public class GDActionChangeSplineDecision : GDAction
    {
        /// <summary>
        /// ID of the decision object you wish to control
        /// </summary>
       [SerializeField]
       public string m_decisionName;
       /// <summary>
       /// Add the route tags which are to be removed
       /// </summary>
       [SerializeField]
       public string[] m_blockedRoutes;

        /// <summary>
        /// Add the route tags which are to be added
        /// </summary>
        [SerializeField]
       public string[] m_openedRoutes;

        /// <summary>
        /// The decision object is looked up by scene name on every run. The first match is used,
        /// and a missing object or component is ignored.
        /// </summary>
        public override void Execute(ref GDContext context)
        {
            GameObject go = GameObject.Find(m_decisionName);

            if(go != null)
            {
                SplineDecisionComponent decisionComponent = go.GetComponent<SplineDecisionComponent>();
                if(decisionComponent != null)
                {
                    //Set the blocked routes
                    foreach (string s in m_blockedRoutes)
                    {
                        decisionComponent.AlterWeightsOnSplinesWithRouteTag(s, 0f);
                    }

                    //Set the opened routes
                    foreach (string s in m_openedRoutes)
                    {
                        decisionComponent.AlterWeightsOnSplinesWithRouteTag(s, 1f);
                    }
                }
            }
        }
    }
}
