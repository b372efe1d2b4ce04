using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The game module of game design: it knows the live objects, keeps their cached transforms of
    /// the frame, runs their continuing actions, and lends the object lists that selections and
    /// searches fill.
    /// </summary>
    public class GDModule : MonoBehaviour
    {
        private static GDModule s_instance = null;

        private readonly List<GDObject> m_objects = new List<GDObject>();
        private readonly Stack<List<GDObject>> m_listPool = new Stack<List<GDObject>>();

        public static GDModule Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The objects registered so far, in the order they woke.
        /// </summary>
        public List<GDObject> Objects
        {
            get { return m_objects; }
        }

        /// <summary>
        /// An empty list from the pool; hand it back through <see cref="ReleaseGDObjectList"/>.
        /// </summary>
        public List<GDObject> AcquireGDObjectList(int capacity)
        {
            if (m_listPool.Count > 0)
            {
                return m_listPool.Pop();
            }
            return new List<GDObject>(capacity);
        }

        public void ReleaseGDObjectList(List<GDObject> list)
        {
            list.Clear();
            m_listPool.Push(list);
        }

        public void Register(GDObject obj)
        {
            if (!m_objects.Contains(obj))
            {
                m_objects.Add(obj);
            }
        }

        public void Unregister(GDObject obj)
        {
            m_objects.Remove(obj);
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

        /// <summary>
        /// Takes the frame's transforms of the live objects, then runs their continuing actions, then
        /// updates their states.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].UpdateCachedTransform();
            }
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].UpdateContinuingActions();
            }
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].UpdateStates();
            }
        }

        void FixedUpdate()
        {
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].PhysicalTickContinuingActions();
            }
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].PhysicalTickStates();
            }
        }
    }
}
