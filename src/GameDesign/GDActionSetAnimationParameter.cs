/*
 * Sets one animation parameter on each selected object, limited to the FX named in a list. The
 * names are hashed into a set once after deserialization, and Execute passes that set, not the
 * strings, to SetAnimationParameter.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    public class GDActionSetAnimationParameter : GDAction
    {
        [Tooltip("The object that holds the animation to edit")]
        [SerializeField]
        private GDObjectSelectorAny m_onObject = GDObjectSelectorAny.CurrentObject;

        [ExtendedArrayColour(0xB5EB43)]
        [Tooltip("The list of FX to set the animation parameters of. They must be GD Animation FX Components.")]
        [SerializeField]
        private StringArray m_FXList = new StringArray(1);

        [Tooltip("The parameter and value to set")]
        [SerializeField]
        private GDAnimationParameter m_parameter = new GDAnimationParameter();

        /// <summary>
        /// Built in OnAfterDeserialize and null until that runs. Duplicate names in the list
        /// collapse into one entry.
        /// </summary>
        private HashSet<int> m_nameHash;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> list = context.SelectObjects(m_onObject);

            for (int i = 0; i < list.Count; ++i)
            {
                GDObject go = list[i];

                // The same hash set and parameter go to every selected object.
                go.SetAnimationParameter(m_nameHash, m_parameter);
            }

            context.ReleaseSelectedObjects(list);
        }

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            // Rebuilt from scratch on each deserialization, so names removed from the list drop
            // out of the set.
            m_nameHash = new HashSet<int>();
            for (int i = 0; i < m_FXList.Length; ++i)
            {
                int hash = HashUtils.HashString(m_FXList[i]);
                m_nameHash.Add(hash);
            }
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
        }
    }
}
