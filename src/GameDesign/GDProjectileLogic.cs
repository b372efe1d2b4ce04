/*
 * Defines the shared base for projectile motion: it holds the owner, the gameplay settings, the
 * type-specific logic data and the event receiver, plus the per-shot state that subclasses
 * advance. A shot is begun by Start, which fills position, velocity, lifetime and the
 * ignore-collision distance and marks the projectile Alive. After that, Update and the forwarded
 * physics callbacks move it until a subclass sets Dead, and Reset forces Dead. Subclasses must
 * implement OnDestroy to release what they own.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
	public abstract class GDProjectileLogic
	{
		protected IGDProjectileEventReceiver m_eventReceiver;
		protected GDProjectileGameplayData m_gameplayData;
		protected GDProjectileLogicDataBase m_baseData;
		protected GDObject m_owner;
		protected EProjectileState m_state;
		protected float m_initialLifetime;
		protected float m_lifetime;
		protected Vector3 m_initialDirection;
		protected Vector3 m_position;
		protected Vector3 m_velocity;

		protected float m_radius;

		/// <summary>
		/// Set per shot by Start. The ballistic logic lowers it by each clean step's length and
		/// passes it to the hit selection.
		/// </summary>
		protected float m_ignoreCollisionRemainingDistance;

		/// <summary>
		/// Set by Start and cleared by the ballistic logic on its first Alive update, which is when
		/// it pulls the cast origin back.
		/// </summary>
		protected bool m_firstUpdate;

		public GDProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileLogicDataBase data, IGDProjectileEventReceiver eventReceiver)
		{
			m_eventReceiver = eventReceiver;
			m_gameplayData = gameplayData;
			m_baseData = data;
			m_owner = owner;

			// Start applies the same rule again, so Radius is already valid before the first shot.
			m_radius = m_gameplayData.ProjectileRadius >= 0.0f ? m_gameplayData.ProjectileRadius : m_baseData.Radius;
		}

		public GDProjectileLogicDataBase Data { get { return m_baseData; } }
		public EProjectileState State { get { return m_state; } }
		public GDObject Owner { get { return m_owner; } }

		public float InitialLifetime { get { return m_initialLifetime; } }
		public float Lifetime { get { return m_lifetime; } }
		public Vector3 InitialDirection { get { return m_initialDirection; } }
		public Vector3 Position { get { return m_position; } }
		public Vector3 Velocity { get { return m_velocity; } }
		public float Radius { get { return m_radius; } }

		/// <summary>
		/// Both lifetimes take the same value here. Subclasses count Lifetime down, while
		/// InitialLifetime keeps the starting figure.
		/// </summary>
		public virtual void Start(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
		{
			m_initialDirection = startDirection;
			m_position = startPosition;
			m_velocity = startVelocity;
			m_lifetime = lifetime;
			m_initialLifetime = lifetime;
			m_radius = m_gameplayData.ProjectileRadius >= 0.0f ? m_gameplayData.ProjectileRadius : m_baseData.Radius;

			m_ignoreCollisionRemainingDistance = ignoreCollisionsDistance;

			m_state = EProjectileState.Alive;

			m_firstUpdate = true;
		}

		public virtual void Update()
		{
		}
		
		public virtual void Reset()
		{
			m_state = EProjectileState.Dead;
		}
		
		public abstract void OnDestroy();

		public virtual void OnCollisionEnter(Collision collision)
		{
		}
		
		public virtual void OnTriggerEnter(Collider collider)
		{
		}
		
		public virtual void OnTriggerStay(Collider collider)
		{
		}

		public virtual void OnReelInFinished()
		{
		}
		
		/// <summary>
		/// Pushes along the normalised velocity at the current Position. For example, a force
		/// setting of 10 and a velocity of (0,0,50) give (0,0,10). Fluff objects use
		/// VelocityChange, which ignores mass, so they always gain 10 m/s. Physical objects use
		/// Impulse, so a 2 kg body gains 5 m/s. A zero velocity normalises to zero and gives no
		/// push.
		/// </summary>
		protected void AddForceToPhysicalObject(GDObject possibleObject)
		{
			if (m_gameplayData.ForceAppliedToPhysicals > 0.0f)
			{
				GDObjectCategory category = possibleObject.GetObjectCategory();
				if (category == GDObjectCategory.PhysicalObject || category == GDObjectCategory.FluffObject)
				{
					Vector3 force = Velocity.normalized * m_gameplayData.ForceAppliedToPhysicals;
					// A property cannot be passed by ref, so the owner's context is copied to a
					// local first.
					GDContext context = m_owner.Context;
					if (category == GDObjectCategory.FluffObject)
					{
						possibleObject.PhysicalPushAtLocation(force, Position, ForceMode.VelocityChange, ref context);
					}
					else
					{
						possibleObject.PhysicalPushAtLocation(force, Position, ForceMode.Impulse, ref context);
					}
				}
			}
		}
	}
}
