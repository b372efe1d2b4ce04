using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A camera of the game that the camera manager drives: an engine camera and, on its own
    /// object, the audio listener, both placed each frame from the output of the camera's logics.
    /// </summary>
    public class GameCamera : IRenderCamera
    {
        private readonly GameObject m_cameraObject;
        private readonly Camera m_camera;
        private readonly AudioListener m_listener;

        public GameCamera(CameraID id, Transform parent)
        {
            m_cameraObject = new GameObject(id.ToString());
            m_cameraObject.transform.SetParent(parent);
            m_camera = m_cameraObject.AddComponent<Camera>();
            GameObject listenerObject = new GameObject(id + "Listener");
            listenerObject.transform.SetParent(parent);
            m_listener = listenerObject.AddComponent<AudioListener>();
        }

        public Camera Camera { get { return m_camera; } }
        public AudioListener Listener { get { return m_listener; } }

        /// <summary>
        /// The post-process effects the camera draws with; null for none.
        /// </summary>
        public PostProcessLogic PostProcessLogic { get; set; }

        public string GetName()
        {
            return m_cameraObject.name;
        }

        public GenericTransform GetTransform()
        {
            return new GenericTransform(m_cameraObject.transform);
        }

        /// <summary>
        /// Places the camera and the listener and sets the lens.
        /// </summary>
        public void Apply(CameraLogicData data)
        {
            m_camera.transform.position = data.Transform.Position;
            m_camera.transform.rotation = data.Transform.Rotation;
            m_camera.fieldOfView = data.FieldOfView;
            m_camera.nearClipPlane = data.NearClip;
            m_camera.farClipPlane = data.FarClip;
            m_listener.transform.position = data.AudioTransform.Position;
            m_listener.transform.rotation = data.AudioTransform.Rotation;
        }
    }
}
