/*
 * Runs one action list once for each selected object. Execute selects the objects and narrows them
 * with the optional filter, then with the index set that OnAfterDeserialize builds from
 * m_filterByIndex. It makes each remaining object the context's current object before running the
 * actions. The caller's current object is restored at the end, so later actions see it unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Perform a set of actions on multiple objects
    /// </summary>
    [Serializable]
    public class GDActionActionOnObjects : GDAction
    {
        [SerializeField,Tooltip("The object(s) affected by that action")]
        private GDObjectSelectorAny m_affectedObjects                   = GDObjectSelectorAny.IntersectingObjects;

        /// <summary>
        /// Indices are positions in the list after m_filter has run, not in the raw selection; an
        /// index past the end of that list matches nothing.
        /// </summary>
        [SerializeField, Tooltip("Act only on specific indices, after filtering. Format is a,b,c.... Indices start at 0. Leave empty ignore.")]
        private string              m_filterByIndex                     = string.Empty;

        [SerializeField,Tooltip("Optional filter. Keeps only objects that match it.")]
        private GDObjectFilter      m_filter                            = null;

        [SerializeField, ExtendedArrayColour(0x9BDDDB), Tooltip("Actions called once for each object that made it through the filter. Use 'Current Object' to access those objects in subsequent actions.")]
        private GDActionArray       m_actionsOnEachObject               = new GDActionArray(0);

        // Private members
        private HashSet<int>        m_filterIndices;
        
        public HashSet<int> FilterIndices { get { return m_filterIndices; } }

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            // An empty string leaves m_filterIndices null, which Execute reads as no index filter.
            if (m_filterByIndex.Length > 0)
            {
                string[] filterStr      = m_filterByIndex.Split(',');
                m_filterIndices = new HashSet<int>();
                for (int i = 0, e = filterStr.Length; i < e; ++i)
                {
                    // int.Parse throws on any entry that is not an integer, including the empty
                    // entry a trailing comma makes ("0,2," fails). Surrounding spaces such as "0,
                    // 2" are accepted, and duplicate indices collapse in the set.
                    m_filterIndices.Add(int.Parse(filterStr[i]));
                }
            }
        }

        public override void Execute(ref GDContext context)
        {
            List<GDObject> objects  = context.SelectObjects(m_affectedObjects);
            GDObject currentObject  = context.CurrentObject;

            if (m_filter != null)
            {
                // ApplyFilter changes the selected list itself, so the index positions below count
                // only the objects that pass it.
                m_filter.ApplyFilter(objects, ref context);
            }

            if (m_filterIndices == null)
            {
                for (int index = 0; index < objects.Count; ++index)
                {
                    context.CurrentObject = objects[index];
                    m_actionsOnEachObject.Execute(ref context);
                }
            }
            else
            {
                // Example: with "0,2" and filtered objects [A, B, C, D], the actions run for A and
                // then for C.
                for (int index = 0; index < objects.Count; ++index)
                {
                    if (m_filterIndices.Contains(index))
                    {
                        context.CurrentObject = objects[index];
                        m_actionsOnEachObject.Execute(ref context);
                    }
                }
            }

            // Each iteration overwrote CurrentObject, so it is restored after the loop and before
            // the list is released.
            context.CurrentObject = currentObject;
            context.ReleaseSelectedObjects(objects);
        }

        /// <summary>
        /// Draw debug information.
        /// </summary>
        /// <param name="context">Context in which this object is acting</param>
        public override void DebugDraw(ref GDContext context)
        {
            base.DebugDraw(ref context);
        }

    }
}
