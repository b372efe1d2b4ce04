// Stand-in for the Unity engine: SceneManager. Scenes are not written: a scene exists once it is
// created or loaded by name, and holds the objects made while it is active or moved into it.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private const string c_dontDestroyOnLoadName = "DontDestroyOnLoad";

        private static readonly Dictionary<int, string> s_scenes = new Dictionary<int, string>();
        private static readonly List<int> s_loadOrder = new List<int>();
        private static int s_nextHandle = 1;
        private static int s_activeHandle;
        private static int s_dontDestroyOnLoadHandle;

        static SceneManager()
        {
            Reset();
        }

        internal static string NameOf(int handle)
        {
            string name;
            return s_scenes.TryGetValue(handle, out name) ? name : null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_activeHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.handle == s_dontDestroyOnLoadHandle)
            {
                return false;
            }
            s_activeHandle = scene.handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (int handle in s_loadOrder)
            {
                if (s_scenes[handle] == name)
                {
                    return new Scene(handle);
                }
            }
            return new Scene(0);
        }

        public static Scene CreateScene(string sceneName)
        {
            int handle = s_nextHandle++;
            s_scenes[handle] = sceneName;
            s_loadOrder.Add(handle);
            return new Scene(handle);
        }

        /// <summary>
        /// Loads the scene by name. Single mode first unloads every other scene, destroying its
        /// objects (not those kept with DontDestroyOnLoad), and makes the new scene active.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int handle in s_loadOrder.ToArray())
                {
                    UnloadHandle(handle);
                }
            }
            Scene scene = CreateScene(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                s_activeHandle = scene.handle;
            }
        }

        /// <summary>
        /// Unloads the scene of that name, destroying its objects; when it was active, the first
        /// scene loaded becomes active. False when no such scene is loaded.
        /// </summary>
        public static bool UnloadScene(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (!scene.IsValid())
            {
                return false;
            }
            UnloadHandle(scene.handle);
            if (s_activeHandle == scene.handle && s_loadOrder.Count > 0)
            {
                s_activeHandle = s_loadOrder[0];
            }
            return true;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (s_dontDestroyOnLoadHandle == 0)
            {
                s_dontDestroyOnLoadHandle = s_nextHandle++;
                s_scenes[s_dontDestroyOnLoadHandle] = c_dontDestroyOnLoadName;
            }
            go.m_sceneHandle = s_dontDestroyOnLoadHandle;
        }

        private static void UnloadHandle(int handle)
        {
            foreach (GameObject root in new Scene(handle).GetRootGameObjects())
            {
                Object.Destroy(root);
            }
            s_scenes.Remove(handle);
            s_loadOrder.Remove(handle);
        }

        /// <summary>
        /// Host side: back to one empty untitled scene, as at the start of a player.
        /// </summary>
        internal static void Reset()
        {
            s_scenes.Clear();
            s_loadOrder.Clear();
            s_dontDestroyOnLoadHandle = 0;
            s_activeHandle = CreateScene("").handle;
        }
    }
}
