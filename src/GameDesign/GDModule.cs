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
        /// <summary>
        /// The kinds of polling that effects subscribe to.
        /// </summary>
        public enum EPooledUpdates
        {
            FXAutoStop,
            ParticleFXDisabling,
        }

        private static GDModule s_instance = null;

        // Pooled updates: the subscribers of each kind, called every frame after the objects.
        private static readonly List<System.Action>[] s_pooledUpdates = CreatePooledUpdateLists();
        private static readonly List<System.Action> s_pooledUpdateScratch = new List<System.Action>();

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

        /// <summary>
        /// Has the action called from each frame of the module until it unsubscribes. A second
        /// subscribe of the same action (same method, same object) is ignored.
        /// </summary>
        public static void SubscribeToPooledUpdates(EPooledUpdates update, System.Action action)
        {
            List<System.Action> subscribers = s_pooledUpdates[(int)update];
            if (!subscribers.Contains(action))
            {
                subscribers.Add(action);
            }
        }

        /// <summary>
        /// Stops the calls; safe from inside the call itself.
        /// </summary>
        public static void UnsubscribeFromPooledUpdates(EPooledUpdates update, System.Action action)
        {
            s_pooledUpdates[(int)update].Remove(action);
        }

        private static List<System.Action>[] CreatePooledUpdateLists()
        {
            List<System.Action>[] lists = new List<System.Action>[System.Enum.GetValues(typeof(EPooledUpdates)).Length];
            for (int i = 0; i < lists.Length; ++i)
            {
                lists[i] = new List<System.Action>();
            }
            return lists;
        }

        /// <summary>
        /// Calls every subscriber of every kind once. The calls go over a copy of each list, so a
        /// subscriber may unsubscribe itself or others; one removed meanwhile is not called.
        /// </summary>
        private static void RunPooledUpdates()
        {
            for (int update = 0; update < s_pooledUpdates.Length; ++update)
            {
                List<System.Action> subscribers = s_pooledUpdates[update];
                s_pooledUpdateScratch.Clear();
                s_pooledUpdateScratch.AddRange(subscribers);
                for (int i = 0; i < s_pooledUpdateScratch.Count; ++i)
                {
                    if (subscribers.Contains(s_pooledUpdateScratch[i]))
                    {
                        s_pooledUpdateScratch[i]();
                    }
                }
            }
            s_pooledUpdateScratch.Clear();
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
                for (int i = 0; i < s_pooledUpdates.Length; ++i)
                {
                    s_pooledUpdates[i].Clear();
                }
            }
        }

        /// <summary>
        /// Takes the frame's transforms of the live objects, then runs their continuing actions, then
        /// updates their states, then their updated gameplay components (weapons), then calls the
        /// pooled updates (all of them, each frame).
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
            // Weapons: the objects' updated gameplay components, each object's in their update order.
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].UpdateGameplayComponents();
            }
            RunPooledUpdates();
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
