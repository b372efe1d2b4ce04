using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the engine's UI services: the streaming of UI images, advanced each
    /// frame.
    /// </summary>
    public class EngineUiModule : MonoBehaviour
    {
        private static EngineUiModule s_instance = null;

        private readonly UiStreamLoader m_streamLoader = new UiStreamLoader();

        public static EngineUiModule Instance()
        {
            return s_instance;
        }

        public UiStreamLoader StreamLoader { get { return m_streamLoader; } }

        void Awake()
        {
            s_instance = this;
        }

        void Update()
        {
            m_streamLoader.Update();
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
