/*
 * Drives a vehicle along a ballistic arc after a boost pad launches it. Activation and refresh
 * take the pad from the context aggressor, copy the pad's duration onto the state asset, and
 * record the start time, position, launch velocity, gravity and animation correction settings.
 * Each tick computes two keyframes on the arc, now and half a second ahead, and passes them to the
 * vehicle physics animation. Each update expires the state once elapsed game time reaches the
 * duration. Deactivation stops the animation; only on expiry does the vehicle receive the arc's
 * end velocity.
 */
using Engine;

namespace GameDesign
{
	using UnityEngine;

	public class GDStatePadBoostingInstance : GDStateTimedInstance
	{
		private bool                  m_animationValid;
		private const float           c_fixedDeltaTime = 1.0f/2.0f;
		private const float           c_fixedEndAnimationDuration = 0.05f;	// MUST be less than fixedDeltaTime
		private AnimationParams       m_animationParams = new AnimationParams();
		private float                 m_startTime          = 0.0f;
		private Vector3               m_finalVelocity      = Vector3.zero;
		private Vector3               m_initialPosition    = Vector3.zero;
		private Vector3               m_vehicleGravity     = Vector3.zero;

		public GDStatePadBoostingInstance(GDState state, GDObject owner) : base(state, owner)
		{
			m_animationParams.m_replicationData = new VehicleReplicationData();
		}

		/// <summary>
		/// Gives the remaining fraction, measured with game time from m_startTime rather than the
		/// inherited countdown; for example, duration 2 with 0.5 seconds elapsed gives 0.75. It is
		/// not clamped, so it goes negative after the duration has passed.
		/// </summary>
		public override float DurationTween	
        {
			get
			{
				float tween = 0.0f;
				if( m_isActive)
				{
					GDStatePadBoosting state = m_state as GDStatePadBoosting;
					if( state!=null)
					{
						float duration    = state.Duration;
						float currentDuration = duration - ((float)Engine.GameTime.Time - m_startTime);
						tween = currentDuration / duration;
					}
				}
				return tween;
			}
		}

		protected override void OnActivate(ref GDContext context)
		{
			base.OnActivate(ref context);
			InitialiseAnimation( ref context);
		}

		protected override void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
		{
			base.OnDeactivate(removeMode, ref context);
			// Only natural expiry applies the arc's final velocity; other removal modes just stop
			// the animation.
			bool playLastFrame = (removeMode==GDRemoveStateMode.Expired);
			StopAnimation( playLastFrame);
		}

		protected override void OnRefresh(ref GDContext context)
		{
			base.OnRefresh(ref context);
			InitialiseAnimation( ref context);
		}

		protected override void OnTick()
		{
			base.OnTick();

			if( m_animationValid==true)
			{
				GDVehicleObject vehicle = m_owner as GDVehicleObject;
				if( vehicle==null)
				{
					bool playLastFrame = true;
					StopAnimation( playLastFrame);
				}
				else
				{
					float duration = 0;
					GDStatePadBoosting state = m_state as GDStatePadBoosting;
					if( state!=null)
					{
						duration = state.Duration;
					}
					// Converts the remaining fraction back to elapsed seconds; for example,
					// duration 2 and tween 0.75 give 0.5 seconds.
					float functionTime = (1.0f - DurationTween) * duration;
					ProcessAnimationTick( vehicle, functionTime, c_fixedDeltaTime, duration);
				}
			}
		}

		protected override void OnUpdate()
		{
			float duration = 0;
			GDStatePadBoosting state = m_state as GDStatePadBoosting;
			if( state!=null)
			{
				duration = state.Duration;
			}
			// Expiry is judged by game time elapsed since m_startTime. base.OnUpdate is not
			// called, so the inherited countdown and its expiry do not run here.
			float currentDuration = duration - ((float)Engine.GameTime.Time - m_startTime);
			if( currentDuration<=0.0f)
			{
				// Local-only states are removed only by their locally controlled owner, using
				// local affect modes; otherwise removal uses all four modes.
				if (m_state.NetworkMode == GDNetworkReplication.LocalOnly)
				{
					if (m_owner.IsLocallyControlled)
					{
							GDContext context = m_owner.Context;
							context.CurrentAggressor = m_initialAggressor;
							m_owner.DeactivateState(m_state, GDRemoveStateMode.Expired, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal, ref context);
					}
				}
				else
				{
					GDContext context = m_owner.Context;
					context.CurrentAggressor = m_initialAggressor;
					m_owner.DeactivateState(m_state, GDRemoveStateMode.Expired, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal | GDRemoteAffectMode.LocalAffectsRemote | GDRemoteAffectMode.RemoteAffectsRemote, ref context);
				}
			}
		}

		private void InitialiseAnimation( ref GDContext context)
		{
			m_animationValid = false;

			// The flag is cleared first, so a refresh without a pad aggressor, or on a non-vehicle
			// owner, leaves the tick doing nothing.
			GDBoostPad boostPad = context.CurrentAggressor as GDBoostPad;
			if( boostPad==null)
			{
				return;
			}

			GDVehicleObject vehicle = m_owner as GDVehicleObject; 
			if( vehicle==null)
			{
				return;
			}

			GDVehiclePhysicsComponent vehiclePhysics = vehicle.VehiclePhysics;

			// initialise state values
			GDStatePadBoosting state = m_state as GDStatePadBoosting;
			if( state!=null)
			{
				// This writes the shared asset's duration, which the expiry check and keyframes
				// read, so every instance of this asset sees the latest pad's value.
				state.OverrideStateDuration(boostPad.Duration);
			}

			m_startTime = (float) Engine.GameTime.Time;
			m_initialPosition = vehiclePhysics.Rigidbody.transform.position;
			// Launch velocity is the pad's target speed along its forward direction.
			m_finalVelocity = boostPad.TargetSpeed * boostPad.CachedForward;
			if (boostPad.UseGravity)
			{
				// Arc gravity combines the vehicle's extra gravity and the scene gravity; it stays
				// zero when the pad turns gravity off.
				float extraVehicleGravity = -vehiclePhysics.VehicleSimulator.getVehicleConfig().m_ExtraGravity;
				m_vehicleGravity = new Vector3(0.0f, extraVehicleGravity, 0.0f) + Physics.gravity;
			}
			else
			{
				m_vehicleGravity = Vector3.zero;
			}


			// initialise animation data	
			m_animationParams.maxPositionError = boostPad.MaxPositionError;
			m_animationParams.velocityCorrectionStrength = boostPad.VelocityCorrectionStrength;
			m_animationParams.positionCorrectionStrength = boostPad.PositionCorrectionStrength;
			m_animationParams.maxOrientationError = boostPad.MaxOrientationError;
			m_animationParams.orientationCorrectionStrength = boostPad.OrientationCorrectionStrength;
			m_animationParams.angVelCorrectionStrength = boostPad.AngVelCorrectionStrength;
			m_animationParams.positionSmoothingLimit = -1.0f;

			// Fill up the key frames with default data
			VehicleReplicationData replicationData = m_animationParams.m_replicationData;

			// Both keyframes start at the pad's rotation and launch velocity with no spin; each
			// tick then overwrites their time, position, velocity and orientation.
			for (int keyframeIndex = 0; keyframeIndex < 2; keyframeIndex++)
			{
				replicationData.m_keyFrames[keyframeIndex].orientation = boostPad.CachedRotation;
				replicationData.m_keyFrames[keyframeIndex].velocity = m_finalVelocity;
				replicationData.m_keyFrames[keyframeIndex].angularVelocity = Vector3.zero;

			}
			m_animationValid = true;

		}

		private void StopAnimation( bool playLastFrame)
		{
			if( m_animationValid==true)
			{
				GDVehicleObject vehicle = m_owner as GDVehicleObject; 
				if( vehicle!=null)
				{
					GDVehiclePhysicsComponent vehiclePhysics = vehicle.VehiclePhysics; 

					vehiclePhysics.StopAnimation();	

					if( playLastFrame)
					{
						float duration = 0;
						GDStatePadBoosting state = m_state as GDStatePadBoosting; 
						if( state!=null)
						{
							duration = state.Duration;
						}
						GDContext context = vehicle.Context; 
						// This is the velocity at the arc's end, launch velocity plus gravity
						// times duration; for example, (0,0,30) with gravity (0,-20,0) over 1.5
						// seconds gives (0,-30,30).
						Vector3 finalVelocity = m_finalVelocity + m_vehicleGravity * duration;
						vehicle.SetVelocity(finalVelocity, ref context);
					}
				}

				// Resetting the fields and the flag makes a second call do nothing.
				m_startTime = 0.0f;
				m_vehicleGravity = Vector3.zero;
				m_initialPosition = Vector3.zero;
				m_finalVelocity = Vector3.zero;
				m_animationValid = false;
			}

		}
		
		private void ProcessAnimationTick( GDVehicleObject vehicle, float functionTime, float deltaTime, float totalDuration)
		{
			GDVehiclePhysicsComponent vehiclePhysics = vehicle.VehiclePhysics;

			VehicleReplicationData replicationData = m_animationParams.m_replicationData;

			// The second keyframe sits half a second ahead but never past the end of the arc; for
			// example, at 1.8 seconds of a 2 second boost it is placed at 2 seconds.
			float futureFunctionTime = functionTime + deltaTime;
			if (futureFunctionTime > totalDuration)
			{
				futureFunctionTime = totalDuration;
			}

			ProcessAnimationFrame(ref replicationData.m_keyFrames[0], functionTime);
			ProcessAnimationFrame(ref replicationData.m_keyFrames[1], futureFunctionTime);

			vehiclePhysics.TriggerAnimation(m_animationParams);
		}


		private void ProcessAnimationFrame( ref VehicleNetworkKeyFrame keyFrame, float functionTime)
		{
			// Position follows p0 + v·t + ½·g·t² and velocity follows v + g·t; for example, t =
			// 0.5, v = (0,0,20) and g = (0,-10,0) give an offset of (0,-1.25,10).
			Vector3 velocityDt     = m_finalVelocity * functionTime;
			Vector3 accelerationDt = 0.5f * m_vehicleGravity * functionTime * functionTime;
			Vector3 newPosition    = m_initialPosition + velocityDt + accelerationDt;

			keyFrame.timeStamp = m_startTime + functionTime;
			keyFrame.velocity  = m_finalVelocity + m_vehicleGravity * functionTime;
			keyFrame.position = newPosition;
			// The up vector is built perpendicular to the velocity in its vertical plane, so the
			// vehicle pitches along the arc.
			Vector3 right = Vector3.Cross( keyFrame.velocity, Vector3.up);
			Vector3 upVector = Vector3.Cross( right, keyFrame.velocity);
			keyFrame.orientation = Quaternion.LookRotation( keyFrame.velocity, upVector); 
		}
	}
}
