// Stand-in for the Unity engine: Scene, a handle into the SceneManager's list.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int m_handle;

        internal Scene(int handle)
        {
            m_handle = handle;
        }

        public int handle
        {
            get { return m_handle; }
        }

        public string name
        {
            get { return SceneManager.NameOf(m_handle); }
        }

        public bool IsValid()
        {
            return SceneManager.NameOf(m_handle) != null;
        }

        /// <summary>
        /// An unknown handle gives an empty array here; Unity throws ArgumentException for an
        /// unloaded scene.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();
            foreach (GameObject go in FrameLoop.Objects())
            {
                if (go.transform.parent == null && go.m_sceneHandle == m_handle)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
    }
}
