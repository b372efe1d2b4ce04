// Stand-in for the Unity engine: GameObject (components, hierarchy, active flags, scenes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object in a scene: a Transform and the components added to it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal int m_sceneHandle;
        private readonly Transform m_transform;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_sceneHandle = SceneManagement.SceneManager.GetActiveScene().handle;
            m_transform = (Transform)CreateComponent(typeof(Transform));
            if (register)
            {
                FrameLoop.Register(this);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// This stub stores any int, whereas Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        /// <summary>The object's own active flag, whatever its parents'.</summary>
        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_transform.parent;
                return m_activeSelf && !m_destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                foreach (GameObject go in transform.HierarchyObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        go.AwakenComponents();
                    }
                }
            }
            else if (wasActive && !activeInHierarchy)
            {
                foreach (GameObject go in transform.HierarchyObjects())
                {
                    foreach (Component c in go.m_components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            mb.Disable();
                        }
                        ParticleSystem particles = c as ParticleSystem;
                        if (particles != null)
                        {
                            particles.OnObjectDeactivated();
                        }
                    }
                }
            }
        }

        internal Component CreateComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            return c;
        }

        /// <summary>
        /// Awake and OnEnable for the components not yet woken, as when an object becomes active.
        /// </summary>
        internal void AwakenComponents()
        {
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && activeInHierarchy)
                {
                    mb.Wake();
                }
                ParticleSystem particles = c as ParticleSystem;
                if (particles != null && !particles.m_destroyed && activeInHierarchy)
                {
                    particles.OnObjectActivated();
                }
            }
        }

        /// <summary>
        /// Adds the component, after the components its RequireComponent attributes name that the
        /// object lacks.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in Attribute.GetCustomAttributes(componentType, typeof(RequireComponent), true))
            {
                // This stub honours only m_Type0 of each RequireComponent, whereas Unity also adds
                // the types named in m_Type1 and m_Type2.
                if (GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            // This stub makes no DisallowMultipleComponent check, whereas Unity refuses to add a
            // second such component.
            Component c = CreateComponent(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                mb.Wake();
            }
            ParticleSystem particles = c as ParticleSystem;
            if (particles != null && activeInHierarchy)
            {
                particles.OnObjectActivated();
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        /// <summary>
        /// The components of that type on this object and its descendants, active or not, parents
        /// first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            foreach (GameObject go in transform.HierarchyObjects())
            {
                result.AddRange(go.GetComponents<T>());
            }
            return result.ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Finds an active object by name, or by a path "a/b" from a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in FrameLoop.Objects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.transform.parent == null && go.name == path.Substring(0, slash))
                    {
                        Transform found = go.transform.Find(path.Substring(slash + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
