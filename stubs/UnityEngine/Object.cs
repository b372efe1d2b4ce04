// Stand-in for the Unity engine: Object (names, fake null after Destroy, Instantiate, Destroy).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int s_nextInstanceId = 1;

        private string m_name = "";
        private readonly int m_instanceId = s_nextInstanceId++;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>
        /// Destroys at the end of the current frame (a GameObject with its children and components).
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                FrameLoop.ScheduleDestroy(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                FrameLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // This stub applies the move to the root of a child's hierarchy, whereas Unity
                // only warns and does nothing for an object that is not a root.
                SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
            }
        }

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) with its hierarchy. Serialised fields
        /// are copied, and references into the copied hierarchy point at the copies.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject)
            {
                return CloneHierarchy((GameObject)original);
            }
            if (original is Component)
            {
                Component source = (Component)original;
                GameObject copy = CloneHierarchy(source.gameObject);
                int index = source.gameObject.m_components.IndexOf(source);
                return copy.m_components[index];
            }
            if (original is ScriptableObject)
            {
                Object copy = ScriptableObject.CreateInstance(original.GetType());
                if (original is ISerializationCallbackReceiver)
                {
                    ((ISerializationCallbackReceiver)original).OnBeforeSerialize();
                }
                CopySerialisedFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ISerializationCallbackReceiver)
                {
                    ((ISerializationCallbackReceiver)copy).OnAfterDeserialize();
                }
                return copy;
            }
            // Unity can instantiate any Object, such as a material or mesh; this stub throws for
            // every type other than GameObject, Component and ScriptableObject.
            throw new ArgumentException("The Object to instantiate cannot be copied: " + original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        private static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneObjects(original, null, map, created);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerialisedFields(pair.Key, pair.Value, map);
                }
            }
            foreach (GameObject go in created)
            {
                FrameLoop.Register(go);
            }
            foreach (GameObject go in created)
            {
                if (go.activeInHierarchy)
                {
                    go.AwakenComponents();
                }
            }
            return root;
        }

        private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.m_activeSelf = source.m_activeSelf;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            map[source] = copy;
            map[source.transform] = copy.transform;
            created.Add(copy);
            Transform t = copy.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.m_components)
            {
                if (!(c is Transform))
                {
                    Component componentCopy = copy.CreateComponent(c.GetType());
                    if (c is Behaviour)
                    {
                        ((Behaviour)componentCopy).m_enabled = ((Behaviour)c).m_enabled;
                    }
                    map[c] = componentCopy;
                }
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                CloneObjects(source.transform.GetChild(i).gameObject, t, map, created);
            }
            return copy;
        }

        /// <summary>
        /// Copies the fields Unity serialises: in scripts, public or [SerializeField] ones, not
        /// [NonSerialized]; in the engine's own components (renderers, colliders...), all their data.
        /// </summary>
        internal static void CopySerialisedFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialised = (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly;
                    if (serialised)
                    {
                        object value = f.GetValue(from);
                        if (engineType && value is Array)
                        {
                            value = ((Array)value).Clone();
                        }
                        Object asObject = value as Object;
                        Object mapped;
                        if (!ReferenceEquals(asObject, null) && map.TryGetValue(asObject, out mapped))
                        {
                            value = mapped;
                        }
                        // The copy is shallow: it shares every reference-typed value with the
                        // original. This includes plain serialisable class instances, lists, a
                        // script's arrays and a public Dictionary. Unity's serialisation instead
                        // gives the clone its own copies of such data, and does not carry over
                        // field types it cannot serialise.
                        f.SetValue(to, value);
                    }
                }
            }
        }
    }
}
