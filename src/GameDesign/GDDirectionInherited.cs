/*
 * Derives a direction from a selected object's orientation plus an extra Euler rotation, choosing
 * between its transform direction and its cached forward, with optional flattening.
 */
using System;
using UnityEngine;

namespace GameDesign
{
    public class GDDirectionInherited : GDDirection
    {
        [SerializeField]
        private GDObjectSelectorSingle m_object;
        [SerializeField]
        private GDTransformType m_transformType;
        [SerializeField]
        private Vector3 m_rotation = Vector3.zero;
        [SerializeField]
        private bool m_makeFlat;

        public override Vector3 GetDirection(ref GDContext context, out bool isValid)
        {
            GDObject obj = context.SelectObject(m_object);
            if (obj != null)
            {
                isValid = true;
                Quaternion additionalRotationQ = Quaternion.Euler(m_rotation);
                Vector3 direction;
                // For the Direction type the extra rotation is applied in local space before the
                // object's transform; otherwise it is applied in world space to the cached
                // forward, so the results differ once both rotations are non-zero.
                if (m_transformType == GDTransformType.Direction)
                {
                    direction = obj.CachedTransformDirection(additionalRotationQ * Vector3.forward);
                }
                else
                {
                    direction = additionalRotationQ * obj.CachedForward;
                }
                if (m_makeFlat)
                {
                    direction.y = 0.0f;
                    // Only the flattened path renormalizes, because dropping y shortens the
                    // vector: (0.6, 0.8, 0) becomes (0.6, 0, 0) and then (1, 0, 0).
                    return Vector3.Normalize(direction);
                }
                return direction;
            }
            isValid = false;
            return Vector3.zero;
        }
    }
}
