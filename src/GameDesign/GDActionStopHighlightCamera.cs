/*
 * Ends the highlight on game camera 0 with the configured transition and duration, under the same
 * checks as the start action. The selected owner must be a vehicle object, and its player camera
 * logic must be the one game camera 0 is currently using; otherwise nothing happens.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    public class GDActionStopHighlightCamera : GDAction
    {
        [SerializeField, Tooltip("This object should point to the player whose camera is going to be animated.")]
        private GDObjectSelectorSingle m_cameraOwner = GDObjectSelectorSingle.CurrentObject;
        [SerializeField] private float m_transitionDuration = 1f;
        [SerializeField] private Engine.CurveCameraTransition m_transition = new CurveCameraTransition("HighlightCameraTransition");

        public override void Execute(ref GDContext context)
        {
            GDObject target = context.SelectObject(m_cameraOwner);
            GDVehicleObject vehicle = target as GDVehicleObject;

            //Only applies to players
            if (vehicle != null)
            {
                CameraLogic activeCameraLogic = target.Context.Owner.PlayerFlow.PlayerCameraLogic;

                // A null camera logic never matches, so it does nothing.
                if (activeCameraLogic != null && CameraManager.Instance().GetCurrentCameraLogic(CameraID.GameCamera0) == activeCameraLogic)
                {
                    CameraManager.Instance().StopCameraHighlight(CameraID.GameCamera0, m_transition, m_transitionDuration);
                }
            }
        }
    }
}
