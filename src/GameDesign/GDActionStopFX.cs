/*
 * Stops named effects on every selected object. The names are hashed into a set once, in
 * OnAfterDeserialize. Execute passes that set and the clear flag to each object's StopFX, so the
 * names are not hashed again on each call.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    public class GDActionStopFX : GDAction
    {
        [SerializeField, Tooltip("The object to stop the FX on")]
        private GDObjectSelectorAny m_onObject;

        [SerializeField, Tooltip("The list of FX to stop, as named in their GDFX Components"), ExtendedArrayColour(0xB5EB43)]
        private StringArray m_FXList = new StringArray(1);

        [SerializeField, Tooltip("Immediately clear the FX (if relevant)")]
        private bool m_clearFX = false;

        private HashSet<int> m_nameHash;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> targets = context.SelectObjects(m_onObject);

            for (int i = 0; i < targets.Count; i++)
            {
                targets[i].StopFX(m_nameHash, m_clearFX);
            }

            context.ReleaseSelectedObjects(targets);
        }

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            // The set is rebuilt from scratch on every deserialize, so edits to the list replace
            // the old hashes, and duplicate names collapse into one entry.
            m_nameHash = new HashSet<int>();

            for (int i = 0; i < m_FXList.Length; i++)
            {
                m_nameHash.Add(HashUtils.HashString(m_FXList[i]));
            }
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
        }
    }
}
