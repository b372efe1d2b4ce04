using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Engine
{
    /// <summary>
    /// The game module that knows the levels: the level list asset, each level by the properties
    /// asset named after its scene. The current level is the one whose scene is active.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        private static LevelManager s_instance = null;

        public static LevelManager Instance()
        {
            return s_instance;
        }

        public int GetLevelCount()
        {
            return Levels.Count;
        }

        /// <summary>
        /// The level of that index in the list; a level is known by its properties asset, whose
        /// name is the level's.
        /// </summary>
        public LevelPropertiesBase GetLevelAt(int index)
        {
            return Levels[index];
        }

        public LevelPropertiesBase GetLevelPropertiesAt(int index)
        {
            return Levels[index];
        }

        /// <summary>
        /// The properties of the level of that name, or null when no level has it.
        /// </summary>
        public LevelPropertiesBase GetPropertiesByLevelName(string levelName)
        {
            List<LevelPropertiesBase> levels = Levels;
            for (int i = 0; i < levels.Count; ++i)
            {
                if (levels[i] != null && levels[i].name == levelName)
                {
                    return levels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The current level: the active scene.
        /// </summary>
        public Scene GetCurrentLevel()
        {
            return SceneManager.GetActiveScene();
        }

        /// <summary>
        /// The properties of the level whose scene is active, or null outside a level.
        /// </summary>
        public LevelPropertiesBase GetCurrentLevelProperties()
        {
            return GetPropertiesByLevelName(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// True when the current level is built with that design layer.
        /// </summary>
        public bool IsLayerEnabled(LevelLayer layer)
        {
            LevelPropertiesBase current = GetCurrentLevelProperties();
            return current != null && current.HasLayer(layer);
        }

        private static List<LevelPropertiesBase> Levels
        {
            get { return GameAssetSystem.GetAsset<LevelListProperties>().Levels; }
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
