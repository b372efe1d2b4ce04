/*
 * Starts a camera highlight on game camera 0 using an extrapolating camera logic, but only when
 * that camera's current logic is the selected player's own camera logic. The logic is created once
 * per action and reused afterwards.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    public class GDActionStartExtrapolationHighlightCamera : GDAction
    {
        [Tooltip("This object should point to the player whose camera is going to be animated.")]
        [SerializeField]
        private GDObjectSelectorSingle m_cameraOwner = GDObjectSelectorSingle.CurrentObject;

        [SerializeField]
        private float m_dampening = 1.0f;

        /// <summary>
        /// Created on the first Execute that passes the check. m_dampening is copied only at
        /// creation, so later changes to the field do not reach it.
        /// </summary>
        private Gameplay.CameraLogicExtrapolate m_cameraLogic;

        public override void Execute(ref GDContext context)
        {
            GDObject go = context.SelectObject(m_cameraOwner);
            const CameraID cameraID = CameraID.GameCamera0;
            CameraLogic currentActiveCameraLogic = go.Context.Owner.PlayerFlow.PlayerCameraLogic;

            // Reference identity, not equality. When any other logic drives the camera, or the
            // player has no camera logic, nothing is started.
            if (currentActiveCameraLogic != null && ReferenceEquals(CameraManager.Instance().GetCurrentCameraLogic(cameraID), currentActiveCameraLogic))
            {

                if (m_cameraLogic == null)
                {
                    m_cameraLogic = CameraManager.Instance().CreateCameraLogic<Gameplay.CameraLogicExtrapolate>();
                    m_cameraLogic.Dampening = m_dampening;
                }
                
                // The cached logic instance is passed again on every later start.
                CameraManager.Instance().StartCameraHighlight(cameraID, m_cameraLogic);
            }
        }
    }
}
