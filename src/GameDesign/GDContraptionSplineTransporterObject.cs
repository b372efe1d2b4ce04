using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A transporter that carries objects along its path spline and flings them out at its end,
    /// along the exit direction node when it has one.
    /// </summary>
    public class GDContraptionSplineTransporterObject : GDContraptionTransporterObject
    {
        [SerializeField]
        private SplineComponent m_pathSpline;

        [SerializeField]
        private Transform m_exitDirectionNode;

        public GDContraptionSplineTransporter TransporterAsset { get { return ContraptionAsset as GDContraptionSplineTransporter; } }
        public SplineComponent PathSpline { get { return m_pathSpline; } }

        /// <summary>
        /// The node whose forward axis gives the exit direction; null to leave along the path.
        /// </summary>
        public Transform ExitDirectionNode { get { return m_exitDirectionNode; } }
    }
}
