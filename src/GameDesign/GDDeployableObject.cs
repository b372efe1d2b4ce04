using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// An object that an owner places in the world (a mine, a wall, a missile), run by its
    /// <see cref="GDDeployable"/> asset. Its owner's <see cref="GDDeployablePoolComponent"/> deploys it:
    /// it runs OnSpawn, activates after the asset's activation duration (OnActivate, then OnTick each
    /// tick and its trigger and collision actions), expires after its lifetime (OnExpire) and goes
    /// back to the pool after the deactivation duration. OnDestroyed runs when its status turns to
    /// Destroyed while it is out.
    /// </summary>
    public class GDDeployableObject : GDObject
    {
        private enum EPhase
        {
            Pooled,
            Activating,
            Active,
            Deactivating,
        }

        [SerializeField]
        private GDDeployable m_deployableAsset;

        private EPhase m_phase = EPhase.Pooled;
        private float m_phaseTimer;
        private float m_lifetime;
        private float m_tickTimer;
        private float m_age;
        private float m_spawnTime;
        private bool m_hadOwner;
        private GDObject m_spawner;
        private GDObject m_target;
        private GDWeaponComponent m_weapon;

        public GDDeployable DeployableAsset { get { return m_deployableAsset; } }

        /// <summary>
        /// True from the spawn until the deployable is back in its pool.
        /// </summary>
        public bool IsDeployed { get { return m_phase != EPhase.Pooled; } }

        /// <summary>
        /// True between the activation and the expiry: its ticks, triggers and collisions run.
        /// </summary>
        public bool IsActivated { get { return m_phase == EPhase.Active; } }

        /// <summary>
        /// The game time of the last spawn; the pool recycles the oldest first.
        /// </summary>
        public float SpawnTime { get { return m_spawnTime; } }

        /// <summary>
        /// The object the deployable was spawned from (placed relative to), or null.
        /// </summary>
        protected GDObject Spawner { get { return m_spawner; } }

        /// <summary>
        /// Places the deployable at the pose, gives it to the owner with the velocity and wakes it:
        /// its collisions on or off, its weapon (the first time) and locator set, OnSpawn run with the
        /// spawning context's current target. A lifetime of 0 or less never expires.
        /// </summary>
        public void Deploy(Vector3 position, Quaternion rotation, Vector3 velocity, float lifetime, bool disableCollisions, GDObject spawner, GDEntrantObject owner, ref GDContext spawnContext)
        {
            transform.position = position;
            transform.rotation = rotation;
            gameObject.SetActive(true);

            GDContext context = Context;
            SetTransform(new Engine.GenericTransform(position, rotation, transform.localScale), ref context);
            SetOwner(owner);
            SetStatus(GDObjectStatus.Active, ref context);
            Rigidbody body = GetRigidBody();
            if (body != null)
            {
                body.velocity = velocity;
                body.angularVelocity = Vector3.zero;
            }
            for (int i = 0; i < Colliders.Length; ++i)
            {
                Colliders[i].enabled = !disableCollisions;
            }
            if (m_weapon == null)
            {
                m_weapon = AddWeapon(m_deployableAsset.WeaponEntry);
            }
            if (m_deployableAsset.Locator != null)
            {
                GDLocatorComponent locator = GetGameplayComponent<GDLocatorComponent>();
                if (locator == null)
                {
                    locator = gameObject.AddComponent<GDLocatorComponent>();
                }
                locator.SetLocator(m_deployableAsset.Locator);
            }

            m_spawner = spawner;
            m_target = spawnContext.CurrentTarget;
            m_hadOwner = owner != null;
            m_lifetime = lifetime;
            m_age = 0.0f;
            m_spawnTime = Time.time;
            m_phase = EPhase.Activating;
            m_phaseTimer = m_deployableAsset.ActivationDuration;
            OnDeployed();
            Run(m_deployableAsset.OnSpawn, m_target);
            if (m_phase == EPhase.Activating && m_phaseTimer <= 0.0f)
            {
                Activate();
            }
        }

        /// <summary>
        /// Ends the deployable's active life: OnExpire runs, and it goes back to its pool once the
        /// deactivation duration is over. Nothing for a deployable already expiring or pooled.
        /// </summary>
        public void Expire()
        {
            if (m_phase != EPhase.Activating && m_phase != EPhase.Active)
            {
                return;
            }
            m_phase = EPhase.Deactivating;
            m_phaseTimer = m_deployableAsset.DeactivationDuration;
            Run(m_deployableAsset.OnExpire, m_target);
            if (m_phase == EPhase.Deactivating && m_phaseTimer <= 0.0f)
            {
                Recycle();
            }
        }

        /// <summary>
        /// Puts the deployable back in its pool at once: without owner, locator or speed, inactive.
        /// </summary>
        public void Recycle()
        {
            if (m_phase == EPhase.Pooled)
            {
                return;
            }
            m_phase = EPhase.Pooled;
            OnRecycled();
            GDContext context = Context;
            SetStatus(GDObjectStatus.Inactive, ref context);
            SetOwner(null);
            GDLocatorComponent locator = GetGameplayComponent<GDLocatorComponent>();
            if (locator != null)
            {
                locator.SetLocator(null);
            }
            Rigidbody body = GetRigidBody();
            if (body != null)
            {
                body.velocity = Vector3.zero;
            }
            m_spawner = null;
            m_target = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Called when the deployable has been placed, before OnSpawn runs.
        /// </summary>
        protected virtual void OnDeployed()
        {
        }

        protected virtual void UpdateDeployed(float deltaTime)
        {
        }

        protected virtual void OnRecycled()
        {
        }

        /// <summary>
        /// Runs the actions in the deployable's context with that current target.
        /// </summary>
        protected void Run(GDActionArray actions, GDObject target)
        {
            GDContext context = Context;
            context.CurrentTarget = target;
            actions.Execute(ref context);
        }

        private void Activate()
        {
            m_phase = EPhase.Active;
            m_tickTimer = GDConstants.TickInterval;
            Run(m_deployableAsset.OnActivate, m_target);
        }

        void Update()
        {
            if (m_phase == EPhase.Pooled)
            {
                return;
            }
            float deltaTime = Time.deltaTime;
            m_age += deltaTime;
            if (m_deployableAsset.DestoyWithOwner && m_hadOwner && Owner == null)
            {
                Expire();
            }
            switch (m_phase)
            {
                case EPhase.Activating:
                    m_phaseTimer -= deltaTime;
                    if (m_phaseTimer <= 0.0f)
                    {
                        Activate();
                    }
                    break;
                case EPhase.Active:
                    m_tickTimer -= deltaTime;
                    while (m_phase == EPhase.Active && m_tickTimer <= 0.0f)
                    {
                        m_tickTimer += GDConstants.TickInterval;
                        Run(m_deployableAsset.OnTick, m_target);
                    }
                    // The lifetime counts from the activation: it is how long the deployable stays
                    // active.
                    if (m_phase == EPhase.Active && m_lifetime > 0.0f)
                    {
                        m_lifetime -= deltaTime;
                        if (m_lifetime <= 0.0f)
                        {
                            Expire();
                        }
                    }
                    break;
                case EPhase.Deactivating:
                    m_phaseTimer -= deltaTime;
                    if (m_phaseTimer <= 0.0f)
                    {
                        Recycle();
                    }
                    break;
            }
            if (m_phase != EPhase.Pooled)
            {
                UpdateDeployed(deltaTime);
            }
        }

        /// <summary>
        /// Runs the contact's actions with the other object as current target, while the deployable
        /// is active; its owner's objects count only after the owner protection.
        /// </summary>
        private void RunContact(GDActionArray actions, GDObject other)
        {
            if (m_phase != EPhase.Active || other == this)
            {
                return;
            }
            if (other != null && Owner != null && other.Owner == Owner && m_age < m_deployableAsset.OwnerProtectionDuration)
            {
                return;
            }
            Run(actions, other);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            RunContact(m_deployableAsset.OnEnterTrigger, other.GetGDObject());
        }

        void OnTriggerStay(Collider other)
        {
            RunContact(m_deployableAsset.OnStayTrigger, other.GetGDObject());
        }

        protected override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
            RunContact(m_deployableAsset.OnExitTrigger, other.GetGDObject());
        }

        /// <summary>
        /// A collision with an object, or with the environment when the asset collides with it.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            GDObject other = collision.collider.GetGDObject();
            if (other != null || m_deployableAsset.CollideWithEnvironment)
            {
                RunContact(m_deployableAsset.OnCollision, other);
            }
        }

        protected override void OnDestroy()
        {
            if (m_phase != EPhase.Pooled && Status == GDObjectStatus.Destroyed)
            {
                m_phase = EPhase.Pooled;
                Run(m_deployableAsset.OnDestroyed, m_target);
                GDLocatorComponent locator = GetGameplayComponent<GDLocatorComponent>();
                if (locator != null)
                {
                    locator.OnOwnerDestroyed();
                }
            }
            base.OnDestroy();
        }
    }
}
