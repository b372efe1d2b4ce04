/*
 * Starts a highlight on game camera 0 from a scene camera, but only when the selected owner is a
 * vehicle object whose player camera logic is the one game camera 0 currently uses. The Camera
 * component on the referenced game object is mapped to its scene camera logic through the camera
 * manager. That logic is then passed to StartCameraHighlight with the configured curve and
 * duration.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
    public class GDActionStartHighlightCamera : GDAction
    {
        [SerializeField, Tooltip("This object should point to the player whose camera is going to be animated.")]
        private GDObjectSelectorSingle m_cameraOwner = GDObjectSelectorSingle.CurrentObject;

        [SerializeField] private Engine.InterSceneReference m_camera = new Engine.InterSceneReference();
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

                // A player whose camera is not the active one cannot start the highlight, and a
                // null logic never matches.
                if (activeCameraLogic != null && CameraManager.Instance().GetCurrentCameraLogic(CameraID.GameCamera0) == activeCameraLogic)
                {
                    GameObject cameraGameObject = m_camera.GetGameObject();

                    Camera sceneCamera = cameraGameObject.GetComponent<Camera>();

                    CameraLogicSceneCam sceneCameraLogic = CameraManager.Instance().FindSceneCameraLogic(sceneCamera);

                    CameraManager.Instance().StartCameraHighlight(CameraID.GameCamera0, sceneCameraLogic, m_transition, m_transitionDuration);
                }
            }
        }
    }
}
