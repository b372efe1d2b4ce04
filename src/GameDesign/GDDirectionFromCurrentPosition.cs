/*
 * Computes the direction from the context's current position toward a selected object, by default
 * the current target, with optional flattening and rotation; it is invalid when nothing is
 * selected.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDDirectionFromCurrentPosition : GDDirection
    {
        [SerializeField]
        private GDObjectSelectorSingle m_towards = GDObjectSelectorSingle.CurrentTarget;
        [SerializeField]
        private Vector3 m_worldRotation = Vector3.zero;
        [SerializeField]
        private bool m_makeFlat;

        public override Vector3 GetDirection(ref GDContext context, out bool isValid)
        {
            GDObject towards = context.SelectObject(m_towards);
            if (towards != null)
            {
                isValid = true;
                // Uses the object's live transform position, not the cached position used by
                // GDDirectionBetweenObjects.
                Vector3 direction = (towards.transform.position - context.CurrentPosition);
                if (m_makeFlat)
                {
                    direction.y = 0;
                }
                // When the object sits at the current position, the zero vector normalizes to zero
                // while isValid is still true.
                direction = Vector3.Normalize(direction);
                if (m_worldRotation != Vector3.zero)
                {
                    Quaternion rotation = Quaternion.Euler(m_worldRotation);
                    direction = rotation * direction;
                }
                return direction;
            }
            isValid = false;
            return Vector3.zero;
        }
    }
}
