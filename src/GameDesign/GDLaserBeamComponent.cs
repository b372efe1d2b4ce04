/*
 * Component that owns a GDLaserBillboardedPlane. Initialise builds the plane from gameplay and
 * render data plus the serialized settings, and Unity's render and destroy callbacks are passed on
 * to it.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
    public class GDLaserBeamComponent : MonoBehaviour
    {
        public GDLaserBillboardedPlane Plane
        {
            get { return m_plane; }
        }

        public void OnDestroy()
        {
            if (m_plane != null)
            {
                m_plane.OnDestroy();
            }
        }

        public void Initialise(GDLaserGameplayData gameplayData, GDLaserRenderData renderData)
        {
            m_plane = new GDLaserBillboardedPlane(gameObject, gameplayData, renderData, m_settings);
        }

        GDLaserBillboardedPlane m_plane;
        [SerializeField] GDLaserBillboardedPlaneData m_settings = new GDLaserBillboardedPlaneData();

        /// <summary>
        /// Unity calls this before the object renders. Until Initialise runs the plane is null, so
        /// nothing is prepared.
        /// </summary>
        public void OnWillRenderObject()
        {
            if (m_plane != null)
            {
                m_plane.PrepareRender();
            }
        }
    }
}
