/*
 * Base for colour effects: it never reports playing and finds the entrant whose colour is used,
 * through the owner's object selector.
 */
using UnityEngine;

namespace GameDesign
{
    public abstract class GDColourFX : GDFX
    {
        [SerializeField]
        private GDObjectSelectorSingle m_useColourFromObjectType = GDObjectSelectorSingle.Owner;

        public override bool IsPlaying
        {
            get { return false; }
        }

        protected GDEntrantObject GetEntrantFromObjectSelector()
        {
            // Null when the effect has no owner, when the selector finds no object, or when that
            // object's context has no owner.
            GDEntrantObject playerEntrant = null;
            if (m_ownerObject != null)
            {
                GDObject obj = m_ownerObject.Context.SelectObject(m_useColourFromObjectType);
                if (obj != null)
                {
                    playerEntrant = obj.Context.Owner;
                }
            }
            return playerEntrant;
        }
    }
}
