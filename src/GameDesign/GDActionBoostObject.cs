/*
 * Boosts each selected object through a GDBoostPad taken from the context's linked objects at
 * m_boostPadLinkedObjectIndex. If no pad is found there, nothing is selected or boosted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Boost the object
    /// </summary>
    public class GDActionBoostObject : GDAction
    {
        [SerializeField,Tooltip("The object to boost")]
        private GDObjectSelectorAny m_objectToBoost                         = GDObjectSelectorAny.CurrentObject;

        /// <summary>
        /// Position, counted from 0, in context.LinkedObjects of the pad that performs the boost.
        /// </summary>
        [SerializeField]
        private int                 m_boostPadLinkedObjectIndex             = 0;


        public override void Execute(ref GDContext context)
        {
            GDBoostPad boostPad                     = null;
            // A null list, an index at or past the end of the list, or an entry that is not a
            // GDBoostPad all leave boostPad null.
            if ((context.LinkedObjects != null) && (context.LinkedObjects.Count > m_boostPadLinkedObjectIndex))
            {
                boostPad                            = context.LinkedObjects[m_boostPadLinkedObjectIndex] as GDBoostPad;
            }

            if(boostPad == null)
            {
                // This return comes before SelectObjects, so no list exists that would need
                // releasing.
                return;
            }

            List<GDObject> objectsToBoost           = context.SelectObjects(m_objectToBoost);

            for (int objectIndex = 0; objectIndex < objectsToBoost.Count; ++objectIndex)
            {
                GDObject     objectToBoost          = objectsToBoost[objectIndex];

                boostPad.BoostObject(objectToBoost);
            }
            context.ReleaseSelectedObjects(objectsToBoost);
        }
    }
}
