using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the engine's UI services: the streaming of UI images, advanced each
    /// frame, and the player the menus answer to.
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

        /// <summary>
        /// The player the menus answer to while one has paused the game; null otherwise.
        /// </summary>
        public Player.Persona CurrentPlayer { get; set; }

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
