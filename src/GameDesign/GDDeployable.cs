/*
 * Design asset describing a deployable object as serialized settings read through getters. These
 * cover its category, other deployables that block its spawning, audio and kill feedback, and
 * activation and deactivation timings. They also cover action arrays for lifecycle, collision and
 * trigger events, a locator and health, targeting and destruction flags, an owner protection time
 * and a weapon entry. Its only behaviour is caching a hash of the asset name in OnEnable for
 * NameHash, and forwarding DebugDraw to the base class and to the action arrays.
 */
using UnityEngine;
using Engine;
using Gameplay;
using UnityEngine.Serialization;

namespace GameDesign
{
    [DebugLogOptions(0x43E0DC, typeof(GDDeployable), ShowLog=DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator = false, ShowPropertyLayout=true)]
    [GameAsset(8, Category = "GameDesignDeployable", PrefixWithType=true, RemovePrefix="GDDeployable")]
    public class GDDeployable : GDElement
    {
        [SerializeField]
        private GDObjectCategory m_category = GDObjectCategory.AbilityItem;
        /// <summary>
        /// Created inline, like the action arrays and the weapon entry, so a newly made asset
        /// starts with empty lists rather than unassigned ones.
        /// </summary>
        [SerializeField]
        private GDDeployableReferenceNameArray m_spawningPreventedByDeployables = new GDDeployableReferenceNameArray();

        [SerializeField]
        private GDPhysicalSurfaceAudio m_surfaceAudio;
        [SerializeField]
        private GDKillMarker m_killMarker;
        [SerializeField]
        private GDKillScreenGraphic m_killScreenGraphic;
        /// <summary>
        /// Activation and deactivation times are stored as given; nothing in this class checks
        /// their range.
        /// </summary>
        [SerializeField]
        private float m_activationDuration;
        [SerializeField]
        private float m_deactivationDuration;
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onSpawn = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onActivate = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onTick = new GDActionArray();
        /// <summary>
        /// FormerlySerializedAs lets data saved under the name m_onDeactivate load into this field.
        /// </summary>
        [SerializeField, ExtendedArrayColour(0x9BDDDB), FormerlySerializedAs("m_onDeactivate")]
        private GDActionArray m_onDestroyed = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB), FormerlySerializedAs("m_onDeactivate")]
        private GDActionArray m_onExpire = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onDisabled = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onCollision = new GDActionArray();
        /// <summary>
        /// Only stored and exposed here; this class does not read the flag itself.
        /// </summary>
        [SerializeField]
        private bool m_collideWithEnvironment;
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onEnterTrigger = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onStayTrigger = new GDActionArray();
        [SerializeField, ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_onExitTrigger = new GDActionArray();
        [SerializeField]
        private GDLocator m_locator;
        [SerializeField]
        private GDHealth m_health;

        /// <summary>
        /// Defaults to true, while the other flags below default to false, except
        /// CanBeBumpedByExclusionZones, which is also true.
        /// </summary>
        [SerializeField]
        private bool m_isExternallyDestroyable = true;
        [SerializeField]
        private bool m_isTargettable;
        [SerializeField]
        private bool m_forceEnemy;
        [SerializeField]
        private bool m_destoyWithOwner;
        /// <summary>
        /// Defaults to one second; the tooltip describes its use by the collision and trigger
        /// handling.
        /// </summary>
        [SerializeField]
        [Tooltip("Time it takes for the owner to start triggering the collision/trigger actions")]
        private float m_ownerProtectionDuration = 1.0f;
        [SerializeField]
        private GDWeaponEntry m_weaponEntry = new GDWeaponEntry();

        /// <summary>
        /// Not serialized: it is computed in OnEnable, so it stays zero until the asset has been
        /// enabled.
        /// </summary>
        private int m_nameHash;

        [SerializeField]
        private bool m_canAttachToMovingPlatforms;

        [SerializeField]
        private bool m_canBeBumpedByExclusionZones = true;

        /// <summary>
        /// These getters are read-only; after loading, nothing in this class writes any field
        /// except m_nameHash.
        /// </summary>
        public GDObjectCategory Category
        {
            get
            {
                return m_category;
            }
        }
        public GDDeployableReferenceNameArray SpawningPreventedByDeployables
        {
            get
            {
                return m_spawningPreventedByDeployables;
            }
        }

        public GDPhysicalSurfaceAudio SurfaceAudio
        {
            get
            {
                return m_surfaceAudio;
            }
        }
        public GDKillMarker KillMarker
        {
            get
            {
                return m_killMarker;
            }
        }
        public GDKillScreenGraphic KillScreenGraphic
        {
            get
            {
                return m_killScreenGraphic;
            }
        }
        public float ActivationDuration
        {
            get
            {
                return m_activationDuration;
            }
        }
        public float DeactivationDuration
        {
            get
            {
                return m_deactivationDuration;
            }
        }
        public GDActionArray OnSpawn
        {
            get
            {
                return m_onSpawn;
            }
        }
        public GDActionArray OnActivate
        {
            get
            {
                return m_onActivate;
            }
        }
        public GDActionArray OnTick
        {
            get
            {
                return m_onTick;
            }
        }
        public GDActionArray OnExpire
        {
            get
            {
                return m_onExpire;
            }
        }
        public GDActionArray OnDisabled
        {
            get
            {
                return m_onDisabled;
            }
        }
        public GDActionArray OnDestroyed
        {
            get
            {
                return m_onDestroyed;
            }
        }
        public float OwnerProtectionDuration
        {
            get
            {
                return m_ownerProtectionDuration;
            }
        }
        public GDActionArray OnCollision
        {
            get
            {
                return m_onCollision;
            }
        }
        public bool CollideWithEnvironment
        {
            get
            {
                return m_collideWithEnvironment;
            }
        }
        public GDActionArray OnEnterTrigger
        {
            get
            {
                return m_onEnterTrigger;
            }
        }
        public GDActionArray OnStayTrigger
        {
            get
            {
                return m_onStayTrigger;
            }
        }
        public GDActionArray OnExitTrigger
        {
            get
            {
                return m_onExitTrigger;
            }
        }
        public GDLocator Locator
        {
            get
            {
                return m_locator;
            }
        }
        public GDHealth Health
        {
            get
            {
                return m_health;
            }
        }
        public bool IsExternallyDestroyable
        {
            get
            {
                return m_isExternallyDestroyable;
            }
        }
        public bool IsTargettable
        {
            get
            {
                return m_isTargettable;
            }
        }
        public bool ForceEnemy
        {
            get
            {
                return m_forceEnemy;
            }
        }
        public bool DestoyWithOwner
        {
            get
            {
                return m_destoyWithOwner;
            }
        }
        public GDWeaponEntry WeaponEntry
        {
            get
            {
                return m_weaponEntry;
            }
        }
        public int NameHash
        {
            get
            {
                return m_nameHash;
            }
        }
        public bool CanAttachToMovingPlatforms
        {
            get
            {
                return m_canAttachToMovingPlatforms;
            }
        }

        public bool CanBeBumpedByExclusionZones
        {
            get
            {
                return m_canBeBumpedByExclusionZones;
            }
        }

        /// <summary>
        /// The base OnEnable runs first, then the name hash is refreshed every time the asset is
        /// enabled.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            // Hashes the Unity object name, so renaming the asset changes NameHash the next time
            // it is enabled.
            m_nameHash = HashUtils.HashString(name);
        }

        /// <summary>
        /// The base class draws first, then the same context is passed by reference to each action
        /// array in a fixed order.
        /// </summary>
        public override void DebugDraw(ref GDContext context)
        {
            base.DebugDraw(ref context);

            m_onActivate.DebugDraw(ref context);
            m_onTick.DebugDraw(ref context);
            m_onExpire.DebugDraw(ref context);
            m_onDestroyed.DebugDraw(ref context);
            m_onCollision.DebugDraw(ref context);
            m_onEnterTrigger.DebugDraw(ref context);
            m_onStayTrigger.DebugDraw(ref context);
            m_onExitTrigger.DebugDraw(ref context);
        }
    }
}
