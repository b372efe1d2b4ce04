/*
 * Holds the designer-tuned settings for one projectile weapon: rate of fire, spread, range, speed,
 * physics material values, the collision mask, the target filter, and the action and FX lists tied
 * to each projectile event. Every field is private and serialized, and it is exposed only through
 * a getter, so runtime code reads these values but cannot change them. In the code shown, the
 * logic base reads the radius and push force, the ballistic logic reads Range, CollideWith and
 * TargetFilter, and the bouncing logic reads the bounce count and the rigidbody and material
 * values.
 */
using UnityEngine;
using Engine;
namespace GameDesign
{
	[System.Serializable]
	public class GDProjectileGameplayData
	{
		/// <summary>
		/// Flags enum whose values are powers of two so they combine: 3 means the modification
		/// applies to both rate of fire and reload time. The field below has no initializer, so it
		/// starts at 0, which means neither.
		/// </summary>
		[System.Flags]
		public enum ERoFModificationAppliesTo : int
		{
			RateOfFire = 1,
			ReloadTime = 2,
		}

		public enum ESpreadType : int
		{
			Fan,
			Cone
		}
		
		[Tooltip("Max Projectile Count. Requires reloading to apply.")]
		[SerializeField] private int m_maxProjectileCount = 10;
		/// <summary>
		/// The default of -1 defers to the logic data's Radius, because GDProjectileLogic uses this
		/// value only when it is &gt;= 0. An override of 0 makes the ballistic logic use a ray cast
		/// instead of a sphere cast.
		/// </summary>
		[Tooltip("The Radius of the projectile. Any null or positive value will override the value setup by Art.")]
		[SerializeField] private float m_projectileRadius = -1.0f;
		/// <summary>
		/// The inspector slider is limited to 0.1–60. At the default of 5 shots per second, shots
		/// are 0.2 s apart.
		/// </summary>
		[Range(0.1f, 60.0f)]
		[Tooltip("Number of shots per second.")]
		[SerializeField] private float m_rateOfFire = 5.0f;
		[SerializeField][EnumFlags] private ERoFModificationAppliesTo m_rateOfFireModificationAppliesTo;
		[Tooltip("Number of projectiles to emit simultaneously in a shot")]
		[SerializeField] private int m_projectilesInShot = 1;
		[Tooltip("The angle of the projectile spread, in degrees. 0 = projectiles are emitted in a straight line, X = proejctiles emitted within -X and X degreees of their intended direction.")]
		[SerializeField] private float m_spreadAngle;
		[Tooltip("Type of projectile spreading. Fan = no vertical variation, spread on a flat plane. Cone = full angular variation, shots are within a cone.")]
		[SerializeField] private ESpreadType m_spreadType;
		/// <summary>
		/// The ballistic logic applies this as a cap on a single frame's step, not on total
		/// distance travelled. A step longer than Range is shortened to Range, and the projectile
		/// then expires after that step unless it hit something.
		/// </summary>
		[Tooltip("The maximum range of the weapon. ")]
		[SerializeField] private float m_range = 100;
		[Tooltip("The speed of the projectiles")]
		[SerializeField] private float m_speed = 100;
		[Tooltip("The percentage variation of the speed at which the projectiles are emitted. 0% = no variation, 50% = speed between 100% and 150%")]
		[SerializeField] private float m_speedRandomnessPercent;
		/// <summary>
		/// The bouncing logic treats 0 as no limit. With 3, the first three valid collisions count
		/// as bounces and the fourth expires the projectile.
		/// </summary>
		[Tooltip("Max number of bounces. Only works if the projectile has been set to bounce by Art. 0 = infinite.")]
		[SerializeField] private int m_bounces;
		/// <summary>
		/// Copied onto the collider's material once, in GDProjectileLogicBouncing.Configure, when
		/// the logic is constructed.
		/// </summary>
		[Range(0.0f, 1.0f)]
		[Tooltip("How much the projectile bounces")]
		[SerializeField] private float m_bounciness = 0.8f;
		/// <summary>
		/// Written to dynamicFriction only; static friction is left as the prefab has it.
		/// </summary>
		[Tooltip("The friction between the projectile and the ground")]
		[SerializeField] private float m_friction = 0.1f;
		/// <summary>
		/// Drag and angular drag are set on the bouncing projectile's rigidbody once, at
		/// construction, so later edits do not reach existing pool instances.
		/// </summary>
		[Tooltip("The drag of rigid body")]
		[SerializeField] private float m_drag = 0.0f;
		[Tooltip("The angular drag of the rigid body")]
		[SerializeField] private float m_angularDrag = 0.1f;
		/// <summary>
		/// Used as the layer mask for the ballistic sphere casts and ray casts.
		/// </summary>
		[Tooltip("Physics layers the projectile collides with.")]
		[SerializeField] private LayerMask m_collideWith = GDConstants.DefaultProjectileMask;
		/// <summary>
		/// When null, any GDObject hit counts as a target. Otherwise TestObject is called with the
		/// hit object and the owner, and a failed test sends the hit down the non-target path.
		/// </summary>
		[Tooltip("Optional: objects that will trigger a final collision for the projectile. Leaving it empty will consider all GDObjects as valid targets")]
		[SerializeField] private GDObjectFilter m_targetFilter;
		/// <summary>
		/// AddForceToPhysicalObject pushes only when this is above 0, so 0 or a negative value
		/// turns pushing off.
		/// </summary>
		[Tooltip("The amount of force (impulse) applied to hit physicals")]
		[SerializeField] private float m_forceAppliedToPhysicals = 10.0f;


		/// <summary>
		/// The logic classes raise events with matching names through IGDProjectileEventReceiver:
		/// OnProjectileHitTarget, OnProjectileHitNonTarget, OnProjectileBounced and
		/// OnProjectileExpired.
		/// </summary>
		[Tooltip("Called when a projectile hits a GDObject. Use 'Current Target' in subsequent action to refer to the hit object. Use 'Current Position' to refer to the impact position")]
		[SerializeField]
		[ExtendedArrayColour(0x9bdddb)]
		private GDActionArray m_onProjectileHitTarget = new GDActionArray(0);
		[Tooltip("Called when a projectile hits an invalid GDObject or a non-GDObject collider. Use 'Current Target' in subsequent action to refer to the hit object. Use 'Current Position' to refer to the impact position")]
		[SerializeField]
		[ExtendedArrayColour(0x9bdddb)]
		private GDActionArray m_onProjectileHitNonTarget = new GDActionArray(0);
		[Tooltip("Called when a projectile bounces. Use 'Current Position' to refer to the impact position")]
		[SerializeField]
		[ExtendedArrayColour(0x9bdddb)]
		private GDActionArray m_onProjectileBounce = new GDActionArray(0);
		[Tooltip("Called when a projectile expires. Use 'Current Position' to refer to the impact position")]
		[SerializeField]
		[ExtendedArrayColour(0x9bdddb)]
		private GDActionArray m_onProjectileExpires = new GDActionArray(0);
		[Tooltip("Called when a boomerang projectile starts being pulled back. Use 'Current Position' to refer to the impact position")]
		[SerializeField]
		[ExtendedArrayColour(0x9bdddb)]
		private GDActionArray m_onProjectileStartsReturning = new GDActionArray(0);
		[Tooltip("Called when a boomerang projectile has returned. Use 'Current Position' to refer to the impact position")]
		[SerializeField]
		[ExtendedArrayColour(0x9bdddb)]
		private GDActionArray m_onProjectileReturned = new GDActionArray(0);

		/// <summary>
		/// The string arrays below name effects on this attached prefab to start or stop at each
		/// projectile event.
		/// </summary>
		[Tooltip("Attaches a prefab to each projectile")]
		[SerializeField] private GameObject m_attachedFXPrefab;
		[Tooltip("FX to play on the Additional FX Prefab when the projectile is spawned.")]
		[SerializeField] private StringArray m_playProjectileFXOnSpawn = new StringArray(0);
		[Tooltip("FX to play on the Additional FX Prefab when the projectile bounces.")]
		[SerializeField] private StringArray m_playProjectileFXOnBounce = new StringArray(0);
		[Tooltip("FX to stop on the Additional FX Prefab when the projectile is destroyed.")]
		[SerializeField] private StringArray m_stopProjectileFXOnDestroy = new StringArray(0);
		[Tooltip("FX to play on the Additional FX Prefab when the projectile hits a target.")]
		[SerializeField] private StringArray m_playProjectileFXOnHitTarget = new StringArray(0);
		[Tooltip("FX to play on the Additional FX Prefab when the projectile hits a non-target.")]
		[SerializeField] private StringArray m_playProjectileFXOnHitNonTarget = new StringArray(0);
		[Tooltip("FX to play on the Additional FX Prefab when the projectile expires.")]
		[SerializeField] private StringArray m_playProjectileFXOnExpire = new StringArray(0);

		

		/// <summary>
		/// GDProjectilePool passes one instance to every GDProjectile it creates. Because these
		/// getters have no setters, one shot cannot change what the others read.
		/// </summary>
		public int MaxProjectileCount { get { return m_maxProjectileCount; } }
		public float ProjectileRadius { get { return m_projectileRadius; } }
		public float RateOfFire { get { return m_rateOfFire; } }
		public ERoFModificationAppliesTo RateOfFireModificationAppliesTo { get { return m_rateOfFireModificationAppliesTo; } }
		public int ProjectilesInShot { get { return m_projectilesInShot; } }
		public float SpreadAngle { get { return m_spreadAngle; } }
		public ESpreadType SpreadType { get { return m_spreadType; } }
		public float Range { get { return m_range; } }
		public float Speed { get { return m_speed; } }
		public float SpeedRandomnessPercent { get { return m_speedRandomnessPercent; } }
		public int Bounces { get { return m_bounces; } }
		public float Bounciness { get { return m_bounciness; } }
		public float Friction { get { return m_friction; } }
		public float Drag { get { return m_drag; } }
		public float AngularDrag { get { return m_angularDrag; } }
		public LayerMask CollideWith { get { return m_collideWith; } }
		public GDObjectFilter TargetFilter { get { return m_targetFilter; } }
		public float ForceAppliedToPhysicals { get { return m_forceAppliedToPhysicals; } }
		public GDActionArray OnProjectileHitTarget { get { return m_onProjectileHitTarget; } }
		public GDActionArray OnProjectileHitNonTarget { get { return m_onProjectileHitNonTarget; } }
		public GDActionArray OnProjectileBounce { get { return m_onProjectileBounce; } }
		public GDActionArray OnProjectileExpires { get { return m_onProjectileExpires; } }
		public GDActionArray OnProjectileStartsReturning { get { return m_onProjectileStartsReturning; } }
		public GDActionArray OnProjectileReturned { get { return m_onProjectileReturned; } }
		public GameObject AttachedFXPrefab { get { return m_attachedFXPrefab; } }
		public StringArray PlayProjectileFXOnSpawn { get { return m_playProjectileFXOnSpawn; } }
		public StringArray PlayProjectileFXOnBounce { get { return m_playProjectileFXOnBounce; } }
		public StringArray StopProjectileFXOnDestroy { get { return m_stopProjectileFXOnDestroy; } }
		public StringArray PlayProjectileFXOnHitTarget { get { return m_playProjectileFXOnHitTarget; } }
		public StringArray PlayProjectileFXOnHitNonTarget { get { return m_playProjectileFXOnHitNonTarget; } }
		public StringArray PlayProjectileFXOnExpire { get { return m_playProjectileFXOnExpire; } }
		


	}
}
