/*
 * Drives a bouncing projectile with Unity physics instead of by hand. The constructor creates a
 * hidden copy of the physics prefab, adds a GDProjectilePhysicsComponent bound to this logic, and
 * sets up the rigidbody and material. Start activates and launches that object. Update copies
 * position and velocity back from the rigidbody and counts down the lifetime. Collision and
 * trigger callbacks count bounces or detect targets. They mark the projectile Dying, and the next
 * Update turns that into Dead and deactivates the object.
 */
using UnityEngine;

namespace GameDesign
{
	public class GDProjectileLogicBouncing : GDProjectileLogic
	{
		protected GDProjectileLogicDataBouncing m_data;
		protected int m_bounces;
		protected GameObject m_physicsObjectInstance;
		protected GDProjectilePhysicsComponent m_projectilePhysics;

		public GDProjectileLogicBouncing(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileLogicDataBase data, IGDProjectileEventReceiver eventReceiver)
		: base(owner, gameplayData, data, eventReceiver)
		{
			m_data = data as GDProjectileLogicDataBouncing;
			// One instance per logic object, reused across shots and destroyed in OnDestroy.
			m_physicsObjectInstance = GameObject.Instantiate(m_data.PhysicsPrefab);

			m_projectilePhysics = m_physicsObjectInstance.AddComponent<GDProjectilePhysicsComponent>();
			m_projectilePhysics.Initialise(this);

			// It stays inactive until Start. The hide flag only keeps it out of the hierarchy
			// view.
			m_physicsObjectInstance.SetActive(false);
	
			m_physicsObjectInstance.hideFlags = HideFlags.HideInHierarchy;
			Configure();
		}

		public override void OnDestroy()
		{
			GameObject.Destroy(m_physicsObjectInstance);
		}

		public override void Start(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
		{
			base.Start(startPosition, startVelocity, startDirection, lifetime, ignoreCollisionsDistance);

			// The bounce count starts again for every shot.
			m_bounces = 0;
			// The same override rule as the base class, but the fallback comes from the bouncing
			// data's Radius.
			float radius = m_gameplayData.ProjectileRadius >= 0.0f ? m_gameplayData.ProjectileRadius : m_data.Radius;
			m_physicsObjectInstance.SetActive(true);
			m_projectilePhysics.SetMode(GDProjectilePhysicsComponent.Mode.Free, null);
			m_projectilePhysics.StartProjectile(startPosition, startVelocity, radius);
		}
		
		public override void Update()
		{
			base.Update ();
			switch(m_state)
			{
			case EProjectileState.Alive:
				float t = Time.deltaTime; // Caution, this is a frame bound calculation, not a physics bound one!
				m_lifetime -= t;
				m_position = m_projectilePhysics.transform.position;
				m_velocity = m_projectilePhysics.RigidBody.velocity;
				// Expiry deactivates the physics object at once. Draw still runs this frame.
				if(m_lifetime <= 0.0f)
				{
					m_eventReceiver.OnProjectileExpired(this, m_position);
					m_state = EProjectileState.Dead;
					m_physicsObjectInstance.SetActive(false);
				}
				Draw();
				break;
			// Dying is set inside collision and trigger callbacks. Deactivation waits until this
			// Update instead of happening inside the callback.
			case EProjectileState.Dying:
				m_state = EProjectileState.Dead;
				m_physicsObjectInstance.SetActive(false);
				break;
			}
		}
		
		public override void OnCollisionEnter(Collision collision)
		{
			if(m_state == EProjectileState.Alive)
			{
				Vector3 velocity = m_projectilePhysics.RigidBody.velocity;
				bool valid = false;
				Vector3 hitPos = m_position;
				Vector3 hitNormal = Vector3.up;
				int contactCount = collision.contacts.Length;
				// Uses the first contact whose speed along its normal reaches MinimumBounceSpeed.
				// For example, velocity (0,-3,4) against an upward normal gives 3. With a minimum
				// of 2 this is a bounce; with 5 the collision is ignored, with no count and no
				// event.
				for(int i = 0; i < contactCount; ++i)
				{
					float p = Mathf.Abs(Vector3.Dot(collision.contacts[i].normal, velocity));
					if(p >= m_data.MinimumBounceSpeed)
					{
						hitPos = collision.contacts[i].point;
						hitNormal = collision.contacts[i].normal;
						valid = true;
						break;
					}
				}
				
				if(valid)
				{
					GDObject go = collision.collider.GetGDObject();
					if(go != null)
					{
						// The owner and inactive or destroyed objects are skipped entirely, so
						// they are neither pushed nor counted as a bounce.
						if(go == m_owner || go.Status == GDObjectStatus.Inactive || go.Status == GDObjectStatus.Destroyed)
						{
							return;
						}
					}
					
					if(go != null)
					{
						AddForceToPhysicalObject(go);
					}
					
					// With Bounces at 0 there is no limit. Otherwise the collision after the limit
					// is reached expires the projectile instead of bouncing.
					if(m_gameplayData.Bounces > 0 && m_bounces >= m_gameplayData.Bounces)
					{
						m_eventReceiver.OnProjectileExpired(this, hitPos);
						m_state = EProjectileState.Dying;
					}
					else
					{
						++m_bounces;
						m_eventReceiver.OnProjectileBounced(this, collision.collider, hitPos, hitNormal);
					}
				}
			}
		}
		
		/// <summary>
		/// Triggers detect targets. A GDObject that fails the filter, or a collider without one,
		/// gets no event and does not stop the projectile, although a GDObject is still pushed.
		/// </summary>
		public override void OnTriggerEnter(Collider collider)
		{
			if(m_state == EProjectileState.Alive)
			{
				bool isOtherOwner;
				GDObject possibleObject = collider.GetGDObject(out isOtherOwner);
				
				if(possibleObject != null)
				{
					if(possibleObject == m_owner || possibleObject.Status == GDObjectStatus.Inactive || possibleObject.Status == GDObjectStatus.Destroyed)
					{
						return;
					}
				}
				
				if(possibleObject != null)
				{
					AddForceToPhysicalObject(possibleObject);
				}

				if (possibleObject != null && ((m_gameplayData.TargetFilter == null || m_gameplayData.TargetFilter.TestObject(possibleObject, m_owner))))
				{
					// A trigger gives no contact normal, so the reversed velocity from the last
					// Update stands in for it.
					m_eventReceiver.OnProjectileHitTarget(this, possibleObject, m_projectilePhysics.transform.position, (-m_velocity).normalized, isOtherOwner);
						m_state = EProjectileState.Dying;
				}
			}
		}
		
		/// <summary>
		/// While the projectile stays Alive, a GDObject that fails the filter is pushed again on
		/// every physics step it overlaps. A target hit sets Dying, which stops any repeat.
		/// </summary>
		public override void OnTriggerStay(Collider collider)
		{
			OnTriggerEnter(collider);
		}
		
		/// <summary>
		/// Also hides the physics object, unlike the base Reset.
		/// </summary>
		public override void Reset()
		{
			m_state = EProjectileState.Dead;
			m_physicsObjectInstance.SetActive(false);
		}
		
		
		private void Configure()
		{
			// The scale uses only the data's Radius; the gameplay radius override goes to
			// StartProjectile instead.
			m_physicsObjectInstance.transform.localScale = Vector3.one * m_data.Radius;
			m_projectilePhysics.RigidBody.drag = m_gameplayData.Drag;
			m_projectilePhysics.RigidBody.angularDrag = m_gameplayData.AngularDrag;
			
			Collider collider = m_physicsObjectInstance.GetComponent<Collider>();
			// Reading collider.material gives this collider its own material instance, so the
			// prefab's shared material is not changed.
			collider.material.bounciness = m_gameplayData.Bounciness;
			collider.material.dynamicFriction = m_gameplayData.Friction;
		}
		
		private void Draw()
		{
		}
	}
}
