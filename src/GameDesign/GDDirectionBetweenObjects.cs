/*
 * Computes the direction from one selected object's cached position to another's, by default
 * toward the current target, with optional flattening and a world rotation.
 */
using System;
using UnityEngine;

namespace GameDesign
{
    public class GDDirectionBetweenObjects : GDDirection
    {
        [SerializeField]
        private GDObjectSelectorSingle m_from;
        [SerializeField]
        private GDObjectSelectorSingle m_to = GDObjectSelectorSingle.CurrentTarget;
        [SerializeField]
        private Vector3 m_worldRotation = Vector3.zero;
        [SerializeField]
        private bool m_makeFlat;

        public override Vector3 GetDirection(ref GDContext context, out bool isValid)
        {
            GDObject from = context.SelectObject(m_from);
            GDObject to = context.SelectObject(m_to);
            if (from != null && to != null)
            {
                isValid = true;
                Vector3 direction = (to.CachedPosition - from.CachedPosition);
                if (m_makeFlat)
                {
                    // Flattening happens before normalizing so the result is still unit length:
                    // (3, 4, 0) becomes (3, 0, 0) and then (1, 0, 0).
                    direction.y = 0;
                }
                // Coinciding positions give a zero difference, which Vector3.Normalize returns as
                // zero while isValid stays true.
                direction = Vector3.Normalize(direction);

                if (m_worldRotation != Vector3.zero)
                {
                    // The Euler angles are in degrees and are applied after normalizing: (0, 90,
                    // 0) turns (0, 0, 1) into (1, 0, 0).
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
