using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// What a game-design asset works on: the object it runs for, its owner, and the objects and
    /// place the running work is about. A value type: a copy can be changed without touching the
    /// context it came from.
    /// </summary>
    public struct GDContext
    {
        private GDObject m_self;
        private GDEntrantObject m_owner;
        private GDObject m_currentTarget;
        private GDObject m_currentObject;
        private GDObject m_currentAggressor;
        private Vector3 m_currentPosition;
        private Quaternion m_currentRotation;
        private GDContextFlag m_flags;
        private List<GDObject> m_targets;
        private List<GDObject> m_ownedObjects;
        private List<GDObject> m_intersectingObjects;

        public GDContext(GDObject self, GDEntrantObject owner, Vector3 currentPosition, Quaternion currentRotation, List<GDObject> ownedObjects, List<GDObject> intersectingObjects)
        {
            m_self = self;
            m_owner = owner;
            m_currentTarget = null;
            m_currentObject = null;
            m_currentAggressor = null;
            m_currentPosition = currentPosition;
            m_currentRotation = currentRotation;
            m_flags = 0;
            m_targets = null;
            m_ownedObjects = ownedObjects;
            m_intersectingObjects = intersectingObjects;
        }

        public GDObject Self { get { return m_self; } }
        public GDEntrantObject Owner { get { return m_owner; } }
        public GDObject CurrentTarget { get { return m_currentTarget; } set { m_currentTarget = value; } }
        public GDObject CurrentObject { get { return m_currentObject; } set { m_currentObject = value; } }
        public GDObject CurrentAggressor { get { return m_currentAggressor; } set { m_currentAggressor = value; } }
        public Vector3 CurrentPosition { get { return m_currentPosition; } set { m_currentPosition = value; } }
        public Quaternion CurrentRotation { get { return m_currentRotation; } set { m_currentRotation = value; } }
        public GDContextFlag Flags { get { return m_flags; } set { m_flags = value; } }
        public List<GDObject> Targets { get { return m_targets; } set { m_targets = value; } }
        public List<GDObject> OwnedObjects { get { return m_ownedObjects; } }
        public List<GDObject> IntersectingObjects { get { return m_intersectingObjects; } }

        // Vehicles and contraptions

        public GDVehicleObject OwnerVehicle { get { return m_owner != null ? m_owner.Vehicle : null; } }

        // Locators

        /// <summary>
        /// The nearest game object above Self in the transform hierarchy (what it is attached to),
        /// or null.
        /// </summary>
        public GDObject Parent
        {
            get
            {
                Transform node = m_self != null ? m_self.transform.parent : null;
                while (node != null)
                {
                    GDObject obj = node.GetComponent<GDObject>();
                    if (obj != null)
                    {
                        return obj;
                    }
                    node = node.parent;
                }
                return null;
            }
        }

        /// <summary>
        /// The objects that Self is linked to in its level (as a pad to the boost pad it fires),
        /// or null without Self.
        /// </summary>
        public List<GDObject> LinkedObjects { get { return m_self != null ? m_self.LinkedObjects : null; } }

        /// <summary>
        /// The selected object, or null when the context has none there.
        /// </summary>
        public GDObject SelectObject(GDObjectSelectorSingle selector)
        {
            GDObject selected = null;
            switch (selector)
            {
                case GDObjectSelectorSingle.CurrentTarget: selected = m_currentTarget; break;
                case GDObjectSelectorSingle.Owner: selected = m_owner; break;
                case GDObjectSelectorSingle.CurrentObject: selected = m_currentObject; break;
                case GDObjectSelectorSingle.CurrentAggressor: selected = m_currentAggressor; break;
            }
            // A destroyed object counts as missing.
            return selected != null ? selected : null;
        }

        /// <summary>
        /// The selected objects in a list of the module's pool, which the caller may change and
        /// must hand back through <see cref="ReleaseSelectedObjects"/>.
        /// </summary>
        public List<GDObject> SelectObjects(GDObjectSelectorAny selector)
        {
            List<GDObject> selected = GDModule.Instance().AcquireGDObjectList(8);
            switch (selector)
            {
                case GDObjectSelectorAny.OwnedObjects: AddAll(selected, m_ownedObjects); break;
                case GDObjectSelectorAny.IntersectingObjects: AddAll(selected, m_intersectingObjects); break;
                case GDObjectSelectorAny.CurrentObject: AddAll(selected, m_currentObject); break;
                case GDObjectSelectorAny.CurrentTarget: AddAll(selected, m_currentTarget); break;
            }
            return selected;
        }

        public void ReleaseSelectedObjects(List<GDObject> selected)
        {
            GDModule.Instance().ReleaseGDObjectList(selected);
        }

        private static void AddAll(List<GDObject> selected, List<GDObject> objects)
        {
            if (objects != null)
            {
                for (int i = 0; i < objects.Count; ++i)
                {
                    AddAll(selected, objects[i]);
                }
            }
        }

        private static void AddAll(List<GDObject> selected, GDObject obj)
        {
            if (obj != null)
            {
                selected.Add(obj);
            }
        }
    }
}
