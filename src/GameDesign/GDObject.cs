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
        private Vector3 m_cachedScale = Vector3.one;
        private Rigidbody m_rigidbody;
        private Collider[] m_colliders;
        private Bounds m_bounds;
        private int m_nameHash;
        private readonly List<GDObject> m_ownedObjects = new List<GDObject>();
        private readonly List<GDObject> m_intersectingObjects = new List<GDObject>();
        private readonly Dictionary<string, float> m_registers = new Dictionary<string, float>();
        private readonly List<GDContinuingActionInstance> m_continuingActions = new List<GDContinuingActionInstance>();

        public Transform Transform { get { return m_transform; } }
        public Vector3 CachedPosition { get { return m_cachedPosition; } }
        public Quaternion CachedRotation { get { return m_cachedRotation; } }
        public Vector3 CachedForward { get { return m_cachedRotation * Vector3.forward; } }
        public Vector3 CachedScale { get { return m_cachedScale; } }

        /// <summary>
        /// The centre of the object's bounds at its cached pose.
        /// </summary>
        public Vector3 CachedCentre { get { return m_cachedPosition + m_cachedRotation * Vector3.Scale(m_bounds.center, m_cachedScale); } }

        /// <summary>
        /// The box around the object's colliders, in its own space (relative to its pivot).
        /// </summary>
        public Bounds Bounds { get { return m_bounds; } }

        /// <summary>
        /// The colliders of the object and its children.
        /// </summary>
        public Collider[] Colliders { get { return m_colliders; } }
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

        /// <summary>
        /// Gives an object made in code, before it wakes, what its prefab would: its kind, and
        /// whether this machine controls it.
        /// </summary>
        public void Configure(GDObjectType objectType, bool isLocallyControlled)
        {
            m_objectType = objectType;
            m_isLocallyControlled = isLocallyControlled;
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

        public void SetStatus(GDObjectStatus status, GDStatusChangeType changeType, ref GDContext context)
        {
            SetStatus(status, changeType, GDConstants.DefaultRemoteAffectMode, ref context);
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

        // States: the states applied to the object and the modifications they hold.

        private GDStatesComponent m_states;
        private GDModificationComponent m_modifications;

        public GDModificationComponent Modifications { get { return m_modifications; } }

        /// <summary>
        /// False once the object is destroyed (or its status says so).
        /// </summary>
        public bool IsValid { get { return this != null && m_status != GDObjectStatus.Destroyed; } }

        public T GetGameplayComponent<T>() where T : GDComponent
        {
            return GetComponent<T>();
        }

        /// <summary>
        /// Applies the state when the affect mode allows the context's Self to change this object:
        /// the state activates, or refreshes when active. The applier (the context's Self) is the
        /// state's aggressor; see <see cref="GDStatesComponent.ActivateState"/> for the callbacks.
        /// </summary>
        public void ActivateState(GDState state, GDRemoteAffectMode affectMode, ref GDContext context, GDAction onApplied, GDAction onStops)
        {
            if (state == null || m_states == null || !CanBeAffected(affectMode, ref context))
            {
                return;
            }
            GDContext stateContext = context;
            if (context.Self != null)
            {
                stateContext.CurrentAggressor = context.Self;
            }
            GDActionTrackingComponent.Record(ActionTrackingSystem.ActionType.DamageAssist, ref context, this);
            m_states.ActivateState(state, ref stateContext, onApplied, onStops);
        }

        /// <summary>
        /// Ends the state, when active and when the affect mode allows the context's Self to change
        /// this object.
        /// </summary>
        public void DeactivateState(GDState state, GDRemoveStateMode removeMode, GDRemoteAffectMode affectMode, ref GDContext context)
        {
            if (state == null || m_states == null || !CanBeAffected(affectMode, ref context))
            {
                return;
            }
            m_states.DeactivateState(state, removeMode, ref context);
        }

        /// <summary>
        /// Ends every active state of the type, when the affect mode allows the context's Self to
        /// change this object.
        /// </summary>
        public void DeactivateStateType(GDStateType type, GDRemoveStateMode removeMode, GDRemoteAffectMode affectMode, ref GDContext context)
        {
            if (m_states == null || !CanBeAffected(affectMode, ref context))
            {
                return;
            }
            m_states.DeactivateStateType(type, removeMode, ref context);
        }

        public void UpdateStates()
        {
            if (m_states != null)
            {
                m_states.UpdateStates();
            }
        }

        public void PhysicalTickStates()
        {
            if (m_states != null)
            {
                m_states.PhysicalTickStates();
            }
        }

        /// <summary>
        /// Every object can hold states and modifications: it takes the components found on it
        /// (a copy of an object brings them) or adds them.
        /// </summary>
        private void AddStateComponents()
        {
            m_modifications = GetComponent<GDModificationComponent>();
            if (m_modifications == null)
            {
                m_modifications = gameObject.AddComponent<GDModificationComponent>();
            }
            m_states = GetComponent<GDStatesComponent>();
            if (m_states == null)
            {
                m_states = gameObject.AddComponent<GDStatesComponent>();
            }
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
            m_cachedScale = m_transform.lossyScale;
        }

        // FX: the effects of the object and its children, its sound emitter, and the screen effects,
        // camera shakes and pad rumbles it plays.

        private GDFX[] m_fxComponents = new GDFX[0];
        private GDAudioComponent m_audioComponent;
        private readonly List<GDPostProcessScreenEffectInstance> m_screenEffects = new List<GDPostProcessScreenEffectInstance>();
        private readonly List<Game.CameraShakeEffect> m_cameraShakes = new List<Game.CameraShakeEffect>();
        private readonly List<Game.PadRumbleEffect> m_padRumbles = new List<Game.PadRumbleEffect>();

        public GDAudioComponent AudioComponent { get { return m_audioComponent; } }

        /// <summary>
        /// The first of the object's FX with that name (as HashUtils.HashString hashes it), or null.
        /// </summary>
        public GDFX GetFXComponent(string name)
        {
            int nameHash = HashUtils.HashString(name);
            for (int i = 0; i < m_fxComponents.Length; ++i)
            {
                if (m_fxComponents[i] != null && m_fxComponents[i].NameHash == nameHash)
                {
                    return m_fxComponents[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Stops, or clears at once, the object's FX whose name hashes are in the set.
        /// </summary>
        public void StopFX(HashSet<int> nameHashes, bool clear)
        {
            if (nameHashes == null)
            {
                return;
            }
            for (int i = 0; i < m_fxComponents.Length; ++i)
            {
                GDFX fx = m_fxComponents[i];
                if (fx != null && nameHashes.Contains(fx.NameHash))
                {
                    if (clear)
                    {
                        fx.Clear();
                    }
                    else
                    {
                        fx.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Hands the parameter to the object's FX whose name hashes are in the set (animation FX set
        /// it on their animator).
        /// </summary>
        public void SetAnimationParameter(HashSet<int> nameHashes, GDAnimationParameter parameter)
        {
            if (nameHashes == null)
            {
                return;
            }
            for (int i = 0; i < m_fxComponents.Length; ++i)
            {
                if (m_fxComponents[i] != null && nameHashes.Contains(m_fxComponents[i].NameHash))
                {
                    m_fxComponents[i].SetAnimationParameter(parameter);
                }
            }
        }

        /// <summary>
        /// Plays the screen effect after the delay at the speed; playing it again starts it afresh.
        /// </summary>
        public void PlayPostProcessScreenEffect(Game.PostProcessScreenEffect effect, float delay, float playSpeed, ref GDContext context)
        {
            if (effect == null)
            {
                return;
            }
            m_screenEffects.RemoveAll(instance => instance.Effect == effect || instance.HasEnded);
            m_screenEffects.Add(new GDPostProcessScreenEffectInstance(effect, delay, playSpeed));
        }

        public void StopPostProcessScreenEffect(Game.PostProcessScreenEffect effect, ref GDContext context)
        {
            m_screenEffects.RemoveAll(instance => instance.Effect == effect);
        }

        /// <summary>
        /// True while the screen effect shows: played, its delay over, not run its course nor stopped.
        /// </summary>
        public bool IsPostProcessScreenEffectShowing(Game.PostProcessScreenEffect effect)
        {
            for (int i = 0; i < m_screenEffects.Count; ++i)
            {
                if (m_screenEffects[i].Effect == effect && m_screenEffects[i].IsShowing)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ends the camera shake if the object plays it.
        /// </summary>
        public void StopCameraShake(Game.CameraShakeEffect cameraShake, ref GDContext context)
        {
            m_cameraShakes.Remove(cameraShake);
        }

        /// <summary>
        /// Ends the pad rumble if the object plays it.
        /// </summary>
        public void StopPadRumble(Game.PadRumbleEffect padRumble, ref GDContext context)
        {
            m_padRumbles.Remove(padRumble);
        }

        /// <summary>
        /// Takes the FX components of the object and its children, and links each to the object; and
        /// the object's sound emitter.
        /// </summary>
        private void LinkFXComponents()
        {
            m_fxComponents = GetComponentsInChildren<GDFX>();
            for (int i = 0; i < m_fxComponents.Length; ++i)
            {
                m_fxComponents[i].OnLinkWithObject(this);
            }
            m_audioComponent = GetComponent<GDAudioComponent>();
        }

        // Weapons: the weapons made from the object's weapon entries, the gameplay components it
        // updates each frame in their update order, and the model nodes that turrets turn.

        private readonly List<GDComponent> m_updatedComponents = new List<GDComponent>();

        /// <summary>
        /// Gives the object a weapon made from the entry (with the runtime component its projectile
        /// system names); null for an entry without a weapon. The object must be active.
        /// </summary>
        public GDWeaponComponent AddWeapon(GDWeaponEntry entry)
        {
            if (entry == null || entry.Weapon == null)
            {
                return null;
            }
            GDWeaponComponent weapon = gameObject.AddComponent<GDWeaponComponent>();
            weapon.Initialise(entry);
            return weapon;
        }

        /// <summary>
        /// Has the component updated each frame by <see cref="UpdateGameplayComponents"/>, after the
        /// components of a lower or the same update order.
        /// </summary>
        public void AddUpdatedComponent(GDComponent component)
        {
            int order = component.GetUpdateOrder();
            int index = m_updatedComponents.Count;
            while (index > 0 && m_updatedComponents[index - 1].GetUpdateOrder() > order)
            {
                --index;
            }
            m_updatedComponents.Insert(index, component);
        }

        /// <summary>
        /// The frame's update of the updated components, in their order, as Unity updates a script:
        /// only while it is enabled and its object active. Destroyed ones are dropped; components
        /// added meanwhile are updated from the next frame.
        /// </summary>
        public void UpdateGameplayComponents()
        {
            m_updatedComponents.RemoveAll(component => component == null);
            GDComponent[] components = m_updatedComponents.ToArray();
            for (int i = 0; i < components.Length; ++i)
            {
                if (components[i] != null && components[i].isActiveAndEnabled)
                {
                    components[i].UpdateComponent();
                }
            }
        }

        /// <summary>
        /// The first of the object's model nodes (its own and its children's) with that name, or
        /// null; null for no name.
        /// </summary>
        public ModelNode GetModelNode(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            int nameHash = HashUtils.HashString(name);
            ModelNode[] nodes = GetComponentsInChildren<ModelNode>();
            for (int i = 0; i < nodes.Length; ++i)
            {
                if (nodes[i].NameHash == nameHash)
                {
                    return nodes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds to nodes the object's model nodes whose name hashes are in the set, in hierarchy order.
        /// </summary>
        public void GetModelNodes(HashSet<int> nameHashes, List<ModelNode> nodes)
        {
            ModelNode[] candidates = GetComponentsInChildren<ModelNode>();
            for (int i = 0; i < candidates.Length; ++i)
            {
                if (nameHashes.Contains(candidates[i].NameHash))
                {
                    nodes.Add(candidates[i]);
                }
            }
        }

        /// <summary>
        /// Fills nodes (emptied first) with the object's model nodes of that name, in hierarchy
        /// order; none for no name.
        /// </summary>
        public void GetModelNodes(string name, List<ModelNode> nodes)
        {
            nodes.Clear();
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            HashSet<int> nameHashes = new HashSet<int>();
            nameHashes.Add(HashUtils.HashString(name));
            GetModelNodes(nameHashes, nodes);
        }

        // Physics

        public Rigidbody GetRigidBody()
        {
            return m_rigidbody;
        }

        /// <summary>
        /// The rigidbody's velocity; zero for an object without one.
        /// </summary>
        public Vector3 GetVelocity()
        {
            return m_rigidbody != null ? m_rigidbody.velocity : Vector3.zero;
        }

        /// <summary>
        /// Pushes the rigidbody, at the offset from its centre when one is given and found, which
        /// also turns it.
        /// </summary>
        public void PhysicalPush(Vector3 force, GDOffset applicationPoint, ForceMode forceMode, ref GDContext context)
        {
            if (m_rigidbody == null)
            {
                return;
            }
            bool offsetFound = false;
            Vector3 point = applicationPoint != null ? applicationPoint.GetOffsetPosition(CachedCentre, ref context, out offsetFound) : CachedCentre;
            if (offsetFound)
            {
                m_rigidbody.AddForceAtPosition(force, point, forceMode);
            }
            else
            {
                m_rigidbody.AddForce(force, forceMode);
            }
        }

        public void PhysicalRotation(Vector3 torque, ForceMode forceMode, ref GDContext context)
        {
            if (m_rigidbody != null)
            {
                m_rigidbody.AddTorque(torque, forceMode);
            }
        }

        /// <summary>
        /// Gives the rigidbody that speed (Absolute) or adds it to its speed (Relative), along the way
        /// it moves, or forwards when it stands still. With onlyIncrease, a lower speed is ignored.
        /// </summary>
        public void SetSpeed(float speed, GDChangeSpeedMode mode, bool onlyIncrease, ref GDContext context)
        {
            if (m_rigidbody == null)
            {
                return;
            }
            Vector3 velocity = m_rigidbody.velocity;
            float current = velocity.magnitude;
            float target = mode == GDChangeSpeedMode.Relative ? current + speed : speed;
            if (onlyIncrease && target <= current)
            {
                return;
            }
            Vector3 direction = current > Vector3.kEpsilon ? velocity / current : CachedForward;
            m_rigidbody.velocity = direction * target;
        }

        public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode forceMode, ref GDContext context)
        {
            if (m_rigidbody != null)
            {
                m_rigidbody.AddExplosionForce(force, position, radius, upwardsModifier, forceMode);
            }
        }

        /// <summary>
        /// Moves the object to the pose at once and stops it.
        /// </summary>
        public void ResetToTransform(GenericTransform pose, ref GDContext context)
        {
            m_transform.position = pose.Position;
            m_transform.rotation = pose.Rotation;
            if (m_rigidbody != null)
            {
                m_rigidbody.velocity = Vector3.zero;
                m_rigidbody.angularVelocity = Vector3.zero;
            }
            UpdateCachedTransform();
        }

        /// <summary>
        /// Pushes the rigidbody at that world position (a hit point), which also turns it.
        /// </summary>
        public void PhysicalPushAtLocation(Vector3 force, Vector3 position, ForceMode forceMode, ref GDContext context)
        {
            if (m_rigidbody != null)
            {
                m_rigidbody.AddForceAtPosition(force, position, forceMode);
            }
        }

        // Vehicles and contraptions: the objects linked to this one in its level, and the moves that
        // what carries the object makes (transporters, locators, placements).

        [SerializeField]
        private List<GDObject> m_linkedObjects = new List<GDObject>();

        /// <summary>
        /// The objects this one is linked to in its level (as a pad to the boost pad it fires).
        /// </summary>
        public List<GDObject> LinkedObjects { get { return m_linkedObjects; } }

        /// <summary>
        /// Moves the object (its body with it) there at once; the cached position follows.
        /// </summary>
        public Vector3 Position
        {
            set
            {
                m_transform.position = value;
                m_cachedPosition = value;
            }
        }

        /// <summary>
        /// Turns the object (its body with it) at once; the cached rotation follows.
        /// </summary>
        public Quaternion Rotation
        {
            set
            {
                m_transform.rotation = value;
                m_cachedRotation = value;
            }
        }

        /// <summary>
        /// Places the object at the pose's position and rotation and caches them; its velocity is
        /// kept.
        /// </summary>
        public void SetTransform(GenericTransform pose, ref GDContext context)
        {
            m_transform.position = pose.Position;
            m_transform.rotation = pose.Rotation;
            UpdateCachedTransform();
        }

        /// <summary>
        /// Caches the pose of the rigidbody, or of the transform for an object without one.
        /// </summary>
        public void UpdateCachedTransformFromRigidBody()
        {
            if (m_rigidbody == null)
            {
                UpdateCachedTransform();
                return;
            }
            m_cachedPosition = m_rigidbody.position;
            m_cachedRotation = m_rigidbody.rotation;
        }

        /// <summary>
        /// The box holding the corners of the box and sphere colliders, in the object's space.
        /// </summary>
        private Bounds ComputeBounds()
        {
            Bounds bounds = new Bounds();
            bool first = true;
            foreach (Collider collider in m_colliders)
            {
                Vector3 centre;
                Vector3 extents;
                if (collider is BoxCollider)
                {
                    centre = ((BoxCollider)collider).center;
                    extents = ((BoxCollider)collider).size * 0.5f;
                }
                else if (collider is SphereCollider)
                {
                    centre = ((SphereCollider)collider).center;
                    extents = Vector3.one * ((SphereCollider)collider).radius;
                }
                else
                {
                    continue;
                }
                for (int corner = 0; corner < 8; ++corner)
                {
                    Vector3 local = centre + new Vector3((corner & 1) != 0 ? extents.x : -extents.x, (corner & 2) != 0 ? extents.y : -extents.y, (corner & 4) != 0 ? extents.z : -extents.z);
                    Vector3 point = m_transform.InverseTransformPoint(collider.transform.TransformPoint(local));
                    if (first)
                    {
                        bounds = new Bounds(point, Vector3.zero);
                        first = false;
                    }
                    bounds.Encapsulate(point);
                }
            }
            return bounds;
        }

        public Vector3 CachedRight { get { return m_cachedRotation * Vector3.right; } }

        /// <summary>
        /// A custom event was triggered on the object (the context's current target): the level
        /// flow hands it to its current state.
        /// </summary>
        public void NotifyCustomEventTriggered(GDActionCustomEvent.ECustomEvent eventType, ref GDContext context)
        {
            Gameplay.LevelFlow levelFlow = Gameplay.LevelFlow.Instance();
            if (levelFlow != null)
            {
                levelFlow.OnCustomEventTriggered(eventType, ref context);
            }
        }

        protected virtual void Awake()
        {
            m_transform = transform;
            m_rigidbody = GetComponent<Rigidbody>();
            m_colliders = GetComponentsInChildren<Collider>();
            m_bounds = ComputeBounds();
            m_nameHash = HashUtils.HashString(name);
            UpdateCachedTransform();
            AddStateComponents();
            LinkFXComponents();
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

        protected virtual void OnTriggerEnter(Collider other)
        {
            GDObject obj = other.gameObject.GetComponent<GDObject>();
            if (obj != null && !m_intersectingObjects.Contains(obj))
            {
                m_intersectingObjects.Add(obj);
            }
        }

        protected virtual void OnTriggerExit(Collider other)
        {
            m_intersectingObjects.Remove(other.gameObject.GetComponent<GDObject>());
        }
    }
}
