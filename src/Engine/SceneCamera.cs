using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A camera placed in a level, with the post-process effects the level is drawn with. It is
    /// known to the camera manager while enabled.
    /// </summary>
    public class SceneCamera : MonoBehaviour, IRenderCamera
    {
        [SerializeField]
        private PostProcessLogic m_postProcessLogic;

        public PostProcessLogic AttachedPostProcessLogic { get { return m_postProcessLogic; } }

        public string GetName()
        {
            return gameObject.name;
        }

        public GenericTransform GetTransform()
        {
            return new GenericTransform(transform);
        }

        void OnEnable()
        {
            if (CameraManager.Instance() != null)
            {
                CameraManager.Instance().RegisterSceneCamera(this);
            }
        }

        void OnDisable()
        {
            if (CameraManager.Instance() != null)
            {
                CameraManager.Instance().UnregisterSceneCamera(this);
            }
        }
    }
}
