using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Looks through a camera placed in a level: its pose and lens as they are each frame (an
    /// animated camera is followed). The listener is at the camera.
    /// </summary>
    public class CameraLogicSceneCam : CameraLogic
    {
        private Camera m_sceneCamera;

        public Camera SceneCamera
        {
            get { return m_sceneCamera; }
            set { m_sceneCamera = value; }
        }

        public override void OnActivate(CameraLogic previousLogic)
        {
            ReadCamera();
        }

        public override void Update()
        {
            ReadCamera();
        }

        private void ReadCamera()
        {
            if (m_sceneCamera == null)
            {
                return;
            }
            Transform cameraTransform = m_sceneCamera.transform;
            m_data.Transform = new GenericTransform(cameraTransform.position, cameraTransform.rotation, Vector3.one);
            m_data.AudioTransform = m_data.Transform;
            m_data.FieldOfView = m_sceneCamera.fieldOfView;
            m_data.NearClip = m_sceneCamera.nearClipPlane;
            m_data.FarClip = m_sceneCamera.farClipPlane;
        }
    }
}
