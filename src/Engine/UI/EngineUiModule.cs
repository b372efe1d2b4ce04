using Engine.Common;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the engine's UI services: the streaming of UI images, advanced each
    /// frame, the player the menus answer to, the camera the screen shows and the screen fade.
    /// </summary>
    public class EngineUiModule : MonoBehaviour
    {
        private static EngineUiModule s_instance = null;

        private readonly UiStreamLoader m_streamLoader = new UiStreamLoader();

        /// <summary>
        /// Seconds the screen takes to fade fully on or off.
        /// </summary>
        [SerializeField]
        private float m_fadeDuration = 0.25f;

        private float m_fade;
        private float m_fadeTarget;

        public static EngineUiModule Instance()
        {
            return s_instance;
        }

        public UiStreamLoader StreamLoader { get { return m_streamLoader; } }

        /// <summary>
        /// The player the menus answer to while one has paused the game; null otherwise.
        /// </summary>
        public Player.Persona CurrentPlayer { get; set; }

        /// <summary>
        /// The screen shows that camera: its engine camera draws, the other game cameras do not.
        /// </summary>
        public void SetCurrentCamera(CameraID cameraId)
        {
            CameraManager cameras = CameraManager.Instance();
            for (int i = 0; i < EnumUtils.Count<CameraID>(); ++i)
            {
                ((GameCamera)cameras.GetCamera((CameraID)i)).Camera.enabled = i == (int)cameraId;
            }
        }

        /// <summary>
        /// Starts fading the screen to black.
        /// </summary>
        public void TriggerUIFadeOn()
        {
            m_fadeTarget = 1f;
        }

        /// <summary>
        /// Starts fading the screen back in.
        /// </summary>
        public void TriggerUIFadeOff()
        {
            m_fadeTarget = 0f;
        }

        /// <summary>
        /// True once the screen is fully black.
        /// </summary>
        public bool IsUIFadeFullyOn()
        {
            return m_fade >= 1f;
        }

        void Awake()
        {
            s_instance = this;
        }

        void Update()
        {
            m_streamLoader.Update();
            float step = m_fadeDuration > 0f ? Time.deltaTime / m_fadeDuration : 1f;
            m_fade = m_fade < m_fadeTarget ? Mathf.Min(m_fade + step, m_fadeTarget) : Mathf.Max(m_fade - step, m_fadeTarget);
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
