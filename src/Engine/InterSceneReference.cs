using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Engine
{
    /// <summary>
    /// A reference to an object of another scene, kept by the scene's name and the object's path
    /// from its root ("Root/Child/Object").
    /// </summary>
    [Serializable]
    public class InterSceneReference
    {
        [SerializeField]
        private string m_sceneName;

        [SerializeField]
        private string m_objectPath;

        /// <summary>
        /// The object, when its scene is loaded and holds it; else null.
        /// </summary>
        public GameObject GetGameObject()
        {
            if (string.IsNullOrEmpty(m_objectPath))
            {
                return null;
            }
            Scene scene = SceneManager.GetSceneByName(m_sceneName);
            if (!scene.IsValid())
            {
                return null;
            }
            int split = m_objectPath.IndexOf('/');
            string rootName = split < 0 ? m_objectPath : m_objectPath.Substring(0, split);
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                if (root.name != rootName)
                {
                    continue;
                }
                if (split < 0)
                {
                    return root;
                }
                Transform found = root.transform.Find(m_objectPath.Substring(split + 1));
                return found != null ? found.gameObject : null;
            }
            return null;
        }
    }
}
