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
        private readonly List<GDContinuingActionInstance> m_continuingActions = new List<GDContinuingActionInstance>();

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
        /// A copy of the object's context, placed at its cached pose.
        /// </summary>
        public GDContext Context
        {
            get { return new GDContext(this, Owner, m_cachedPosition, m_cachedRotation, m_ownedObjects, m_intersectingObjects); }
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
        /// Whether a change made by the context's Self may be applied to this object: the mode must
        /// allow a source controlled here or elsewhere to affect a target controlled here or
        /// elsewhere.
        /// </summary>
        public bool CanBeAffected(GDRemoteAffectMode affectMode, ref GDContext context)
        {
            bool localSource = context.Self == null || context.Self.IsLocallyControlled;
            GDRemoteAffectMode needed = localSource
                ? (m_isLocallyControlled ? GDRemoteAffectMode.LocalAffectsLocal : GDRemoteAffectMode.LocalAffectsRemote)
                : (m_isLocallyControlled ? GDRemoteAffectMode.RemoteAffectsLocal : GDRemoteAffectMode.RemoteAffectsRemote);
            return (affectMode & needed) != 0;
        }

        public void SetStatus(GDObjectStatus status, ref GDContext context)
        {
            SetStatus(status, GDStatusChangeType.SetStatic, GDConstants.DefaultRemoteAffectMode, ref context);
        }

        /// <summary>
        /// Changes the status when the affect mode allows it. A destroyed object is removed at the
        /// end of the frame.
        /// </summary>
        public void SetStatus(GDObjectStatus status, GDStatusChangeType changeType, GDRemoteAffectMode affectMode, ref GDContext context)
        {
            if (!CanBeAffected(affectMode, ref context) || m_status == status)
            {
                return;
            }
            m_status = status;
            if (status == GDObjectStatus.Destroyed)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Starts a new instance of the action on this object, which runs it each frame and each
        /// physics step until it stops.
        /// </summary>
        public void RunContinuingAction(GDContinuingAction action, ref GDContext context)
        {
            GDContinuingActionInstance instance = action.CreateInstance();
            instance.Start(action, ref context);
            m_continuingActions.Add(instance);
        }

        /// <summary>
        /// The frame's update of the running continuing actions; those that stopped are dropped.
        /// Actions started meanwhile run from the next frame.
        /// </summary>
        public void UpdateContinuingActions()
        {
            for (int i = 0, count = m_continuingActions.Count; i < count; ++i)
            {
                m_continuingActions[i].Update();
            }
            m_continuingActions.RemoveAll(instance => !instance.IsRunning);
        }

        /// <summary>
        /// The physics step of the running continuing actions.
        /// </summary>
        public void PhysicalTickContinuingActions()
        {
            for (int i = 0, count = m_continuingActions.Count; i < count; ++i)
            {
                if (m_continuingActions[i].IsRunning)
                {
                    m_continuingActions[i].PhysicalTick();
                }
            }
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
