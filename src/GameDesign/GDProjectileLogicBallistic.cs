/*
 * Moves a projectile by hand each frame, with no rigidbody. Gravity is applied to the velocity,
 * the frame's step is swept with a sphere or ray cast, and the closest usable hit is resolved. The
 * logic then raises a target, non-target or expiry event and marks the projectile Dead.
 */
using UnityEngine;

namespace GameDesign
{
	public class GDProjectileLogicBallistic : GDProjectileLogic
	{
		public GDProjectileLogicBallistic(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileLogicDataBase data, IGDProjectileEventReceiver eventReceiver)
		: base(owner, gameplayData, data, eventReceiver)
		{
			// The data must be a GDProjectileLogicDataBallistic, because Update reads Gravity from
			// it. GDProjectileLogicDataBallistic.CreateProjectileLogic passes itself, which meets
			// this.
			m_data = data as GDProjectileLogicDataBallistic;
			// A reusable buffer for the NonAlloc casts. Unity stores at most as many hits as the
			// array holds, here 16.
			m_raycastHit = new RaycastHit[16];
		}

		public override void OnDestroy()
		{
		}
		
		public override void Update()
		{
			base.Update ();
			switch(m_state)
			{
			case EProjectileState.Alive:
				float t = Time.deltaTime; // Caution, this is a frame bound calculation, not a physics bound one!
				// A frame with zero delta time, such as when the game is paused, leaves lifetime,
				// velocity and position untouched.
				if(t > 0.0f)
				{
					m_lifetime -= t;
					// Velocity is updated before position. With a gravity of 10 and t = 0.02, the
					// vertical speed drops by 0.2 each frame, and the step then uses the new
					// speed.
					m_velocity = m_velocity - Vector3.up * m_data.Gravity * t;
					Vector3 deltaPos = m_velocity * t;
					float distance = deltaPos.magnitude;
					bool addBeforeHit = false;
					// For example, a step of 150 with Range 100 is scaled by 100/150 to 100 and
					// flagged, so the projectile expires after this step if nothing is hit.
					if (distance > m_gameplayData.Range)
					{
						deltaPos *= m_gameplayData.Range / distance;
						distance = m_gameplayData.Range;
						addBeforeHit = true;
					}
					Vector3 direction = deltaPos / distance;
					
					Vector3 raycastOffset = Vector3.zero;
					float offsetLength = 0.0f;
					// On the first frame only, the cast starts 2 units back along the direction
					// and is 2 units longer. This also catches colliders just behind, or around,
					// the spawn point.
					if (m_firstUpdate)
					{
						m_firstUpdate = false;
						offsetLength = 2.0f;
						raycastOffset = -direction * offsetLength;
					}
					
					int hitCount;
					if(m_radius > 0.0f)
					{
						hitCount = Physics.SphereCastNonAlloc(m_position + raycastOffset, m_radius, direction, m_raycastHit, distance + offsetLength, m_gameplayData.CollideWith);
					}
					else
					{
						hitCount = Physics.RaycastNonAlloc(m_position + raycastOffset, direction, m_raycastHit, distance + offsetLength, m_gameplayData.CollideWith);
					}
					
					
					
					GDObject go = null;
					bool isOtherOwner = false;
					int index = -1;
					if (hitCount > 0)
					{
						// -1 means no usable hit; in that case the projectile either moves on or
						// expires.
						index = m_raycastHit.GetClosestIndex(hitCount, m_owner, m_ignoreCollisionRemainingDistance, out go, out isOtherOwner);
					}
					if(index != -1)
					{
						Collider collider = m_raycastHit[index].collider;
						Vector3 normal = m_raycastHit[index].normal;
						Vector3 hitPos = m_raycastHit[index].point;
						// A cast that starts inside a collider reports a zero point, so the
						// current position is used instead.
						if (hitPos == Vector3.zero)
						{
							hitPos = m_position;
						}
						// Moving out by the radius along the normal places the sphere's centre
						// against the surface. A hit at distance 0 keeps the current position.
						if (m_raycastHit[index].distance > 0.0f)
						{
							hitPos = hitPos + m_radius * normal;
						}
						else
						{
							hitPos = m_position;
						}
						
						m_position = hitPos;
						if (go != null && ((m_gameplayData.TargetFilter == null || m_gameplayData.TargetFilter.TestObject(go, m_owner))))
						{
							m_eventReceiver.OnProjectileHitTarget(this, go, hitPos, normal, isOtherOwner);
						}
						else
						{
							m_eventReceiver.OnProjectileHitNonTarget(this, collider, hitPos, normal);
						}
						
						// Both target and non-target GDObjects are pushed. Any accepted hit then
						// ends the projectile.
						if(go != null)
						{
							AddForceToPhysicalObject(go);
						}
						
						m_state = EProjectileState.Dead;
					}
					else if(m_lifetime <= 0.0f || addBeforeHit)
					{
						m_position += deltaPos;
						m_eventReceiver.OnProjectileExpired(this, m_position);
						m_state = EProjectileState.Dead;
					}
					else
					{
						m_position += deltaPos;
						// The ignore distance shrinks only on steps that hit nothing.
						m_ignoreCollisionRemainingDistance -= distance;
					}
				}
				break;
			}
		}
		
		
		protected GDProjectileLogicDataBallistic m_data = null;
		protected RaycastHit[] m_raycastHit;
	}
}
