/*
 * Forwards each camera's render of this water tile to a PlanarReflection and a WaterBase. Both are
 * found on the parent, or on this object when there is no parent. Start fills in only the
 * references that are not already assigned, so values set in the inspector are kept.
 */
using UnityEngine;
using UnityStandardAssets.Water;


namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterTile : MonoBehaviour
    {
        public PlanarReflection reflection;
        public WaterBase waterBase;
        public WaterTile()
        {
        }
        public void Start()
        {
            AcquireComponents();
        }
        void AcquireComponents()
        {
            if (!reflection)
            {
                if (transform.parent)
                {
                    reflection = transform.parent.GetComponent<PlanarReflection>();
                }
                else
                {
                    reflection = transform.GetComponent<PlanarReflection>();
                }
            }

            if (!waterBase)
            {
                if (transform.parent)
                {
                    waterBase = transform.parent.GetComponent<WaterBase>();
                }
                else
                {
                    waterBase = transform.GetComponent<WaterBase>();
                }
            }
        }
        /// <summary>
        /// Unity calls this for each camera about to render the object, and Camera.current is that
        /// camera. Each reference that is still missing is skipped.
        /// </summary>
        public void OnWillRenderObject()
        {
            if (reflection)
            {
                reflection.WaterTileBeingRendered(transform, Camera.current);
            }

            if (waterBase)
            {
                waterBase.WaterTileBeingRendered(transform, Camera.current);
            }
        }
    }
}
