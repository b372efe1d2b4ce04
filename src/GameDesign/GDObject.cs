using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// An object of the game's design: a vehicle, a deployable, an entrant. It keeps its transform
    /// as it was at the start of the frame, its kind and status, its owner and the objects it owns,
    /// and gives the context that game-design assets run in for it.
    /// </summary>
    public class GDObject : MonoBehaviour
    {
        [SerializeField]
        private GDObjectType m_objectType;

        [SerializeField]
        [EnumFlags]
        private GDObjectCategory m_objectCategory;

        /// <summary>
        /// False for an object that another machine of a network game controls.
        /// </summary>
        [SerializeField]
        private bool m_isLocallyControlled = true;

        private GDObjectStatus m_status = GDObjectStatus.Active;
        private GDEntrantObject m_owner;
        private Transform m_transform;
        private Vector3 m_cachedPosition;
        private Quaternion m_cachedRotation = Quaternion.identity;
        private int m_nameHash;
        private readonly List<GDObject> m_ownedObjects = new List<GDObject>();
        private readonly List<GDObject> m_intersectingObjects = new List<GDObject>();
        private readonly Dictionary<string, float> m_registers = new Dictionary<string, float>();

        public Transform Transform { get { return m_transform; } }
        public Vector3 CachedPosition { get { return m_cachedPosition; } }
        public Quaternion CachedRotation { get { return m_cachedRotation; } }
        public Vector3 CachedForward { get { return m_cachedRotation * Vector3.forward; } }
        public GDObjectStatus Status { get { return m_status; } }
        public bool IsLocallyControlled { get { return m_isLocallyControlled; } }

        /// <summary>
        /// The hash of the object's name, as <see cref="HashUtils.HashString"/> gives it.
        /// </summary>
        public int NameHash { get { return m_nameHash; } }

        /// <summary>
        /// The entrant this object belongs to: the one set by <see cref="SetOwner"/>, else the object
        /// itself when it is an entrant.
        /// </summary>
        public GDEntrantObject Owner { get { return m_owner != null ? m_owner : this as GDEntrantObject; } }

        /// <summary>
        /// A copy of the object's context, placed at its cached position.
        /// </summary>
        public GDContext Context
        {
            get { return new GDContext(this, Owner, m_cachedPosition, m_ownedObjects, m_intersectingObjects); }
        }

        public Vector3 CachedTransformDirection(Vector3 direction)
        {
            return m_cachedRotation * direction;
        }

        public GDObjectType GetObjectType()
        {
            return m_objectType;
        }

        public GDObjectCategory GetObjectCategory()
        {
            return m_objectCategory;
        }

        /// <summary>
        /// Self for the object itself and for objects of the same owner, Enemy for an object of
        /// another owner, None when either has no owner or the other is missing.
        /// </summary>
        public GDObjectRelationship CalculateObjectRelationship(GDObject other)
        {
            if (other == null)
            {
                return GDObjectRelationship.None;
            }
            if (other == this)
            {
                return GDObjectRelationship.Self;
            }
            GDEntrantObject owner = Owner;
            GDEntrantObject otherOwner = other.Owner;
            if (owner == null || otherOwner == null)
            {
                return GDObjectRelationship.None;
            }
            return owner == otherOwner ? GDObjectRelationship.Self : GDObjectRelationship.Enemy;
        }

        /// <summary>
        /// Gives the object to an entrant, which then lists it among its owned objects.
        /// </summary>
        public void SetOwner(GDEntrantObject owner)
        {
            if (m_owner != null)
            {
                m_owner.m_ownedObjects.Remove(this);
            }
            m_owner = owner;
            if (owner != null && owner != this)
            {
                owner.m_ownedObjects.Add(this);
            }
        }

        /// <summary>
        /// Keeps a named value for other systems to read.
        /// </summary>
        public void SetRegisterValue(string name, float value)
        {
            m_registers[name] = value;
        }

        /// <summary>
        /// The value kept under that name, or 0.
        /// </summary>
        public float GetRegisterValue(string name)
        {
            float value;
            return m_registers.TryGetValue(name, out value) ? value : 0.0f;
        }

        /// <summary>
        /// Takes the transform's world pose as the one the frame works with.
        /// </summary>
        public void UpdateCachedTransform()
        {
            m_cachedPosition = m_transform.position;
            m_cachedRotation = m_transform.rotation;
        }

        protected virtual void Awake()
        {
            m_transform = transform;
            m_nameHash = HashUtils.HashString(name);
            UpdateCachedTransform();
            if (GDModule.Instance() != null)
            {
                GDModule.Instance().Register(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (GDModule.Instance() != null)
            {
                GDModule.Instance().Unregister(this);
            }
            SetOwner(null);
        }

        void OnTriggerEnter(Collider other)
        {
            GDObject obj = other.gameObject.GetComponent<GDObject>();
            if (obj != null && !m_intersectingObjects.Contains(obj))
            {
                m_intersectingObjects.Add(obj);
            }
        }

        void OnTriggerExit(Collider other)
        {
            m_intersectingObjects.Remove(other.gameObject.GetComponent<GDObject>());
        }
    }
}
