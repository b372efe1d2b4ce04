using UnityEngine;

namespace UI
{
    /// <summary>
    /// The game module of the menus' 3D showroom: one scene at a time, the one of the level
    /// being played (scenes are built in code: see UiFrontendWorldScene).
    /// </summary>
    public class FrontendWorldSceneSystem : MonoBehaviour
    {
        /// <summary>
        /// A level's showroom is named after the level with this ending.
        /// </summary>
        public const string c_sceneSuffix = "_Showroom";

        private static FrontendWorldSceneSystem s_instance = null;

        private UiFrontendWorldScene m_scene;

        public static FrontendWorldSceneSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Opens the showroom of the current level, unless it is open; another one is closed.
        /// </summary>
        public void OpenSceneBasedOnCurrentLevel()
        {
            string sceneName = LevelLoadingContext.Instance().LevelName + c_sceneSuffix;
            if (m_scene != null && m_scene.name == sceneName)
            {
                return;
            }
            CloseScene();
            GameObject sceneObject = new GameObject(sceneName);
            m_scene = sceneObject.AddComponent<UiFrontendWorldScene>();
            m_scene.Build();
        }

        /// <summary>
        /// The open showroom, or null.
        /// </summary>
        public UiFrontendWorldScene GetCurrentScene()
        {
            return m_scene;
        }

        public void CloseScene()
        {
            if (m_scene != null)
            {
                Destroy(m_scene.gameObject);
            }
            m_scene = null;
        }

        void Awake()
        {
            s_instance = this;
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
