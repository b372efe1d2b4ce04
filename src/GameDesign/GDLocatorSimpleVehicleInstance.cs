/*
 * Drives a physics vehicle through its Rigidbody: each fixed step, when the object is active and
 * locally controlled, it turns the body from steering or twin-stick input (or from the vehicle AI
 * when that is actively driving), then sets a forward velocity scaled by an optional multiplier
 * and blended from the parent's velocity after a reset. Banking tilts a named model node toward a
 * target derived from the turn rate, on both local and remote copies. Soft-body rays push the body
 * away from steep nearby surfaces. ApplyExclusionVelocity and moving-platform contacts set state
 * that FixedUpdate reads on later steps.
 */
namespace GameDesign
{
	using UnityEngine;
	using Gameplay;
	using Engine;

    public class GDLocatorSimpleVehicleInstance : GDLocatorInstance
    {
		public GDLocatorSimpleVehicleInstance(GDLocatorSimpleVehicle locatorAsset)
		{
			m_locatorAsset = locatorAsset;
		}

		public override void Initialise(GDObject self)
		{
			base.Initialise(self);
			// Reused by the soft-body raycasts; RaycastNonAlloc fills at most these four hits per
			// ray.
			m_raycastHit = new RaycastHit[4];

			m_rigidBody = m_self.GetRigidBody();

			Vector3 forward = m_rigidBody.transform.forward;
			// m_angle is the tracked yaw in degrees that stick control turns from; Initialise must
			// run before Reset or FixedUpdate, since both read m_rigidBody.
			m_angle = VectorUtils.AngleOfVectorInZXPlane(forward);

			m_bankableNode = m_self.GetModelNode(m_locatorAsset.BankingNodeName);
		}

		public override void Reset()
		{
			Vector3 forward = m_rigidBody.transform.forward;
			// Zeroing y makes the restored rotation a pure yaw, so any pitch or roll picked up
			// from physics is dropped.
			forward.y = 0;
			m_angle = VectorUtils.AngleOfVectorInZXPlane(forward);
			m_rigidBody.position = m_self.CachedPosition;
			m_rigidBody.rotation = Quaternion.LookRotation(forward);
			m_exclusionBoxMotionTimer = 0;
			m_bankingAngle = 0;

			// The parent's horizontal velocity is blended out over the first second of driving by
			// the countdown in FixedUpdate.
			GDObject parent = m_self.Context.Parent;
			if(parent != null)
			{
				m_residualVelocity = parent.GetVelocity();
				m_residualVelocity.y = 0;
				m_residualVelocityCountdownTimer = 1;
			}
		}

		public override bool FixedUpdate()
        {
			if (m_self.Status == GDObjectStatus.Active)
			{
				if (m_self.IsLocallyControlled)
				{
					GDEntrantObject owningEntrant = m_self.Context.Owner;
					if (owningEntrant != null)
					{
						Engine.VehicleInputTransformer inputs = owningEntrant.getVehicleInput();

						if (inputs != null)
						{
							float angle = 0;

							// Steering mode maps input to a turn rate; input 0.5 with
							// MaxAngularSpeed 90 gives 45 degrees per second, applied through
							// angularVelocity so physics performs the turn.
							if (m_locatorAsset.ControlMethod == GDLocatorSimpleVehicle.EControlMethod.LeftRightSteering)
							{
								// left/right fixed angle
								float input = inputs.m_standardSteering;

								// AI CONTROL IS HERE.
								GDVehicleObject SelfVehicle = m_self.Context.OwnerVehicle;
								if (SelfVehicle != null)
								{
									GDVehicleAIComponent AIComponent = SelfVehicle.VehicleAI;
									if (AIComponent.IsBeingActivelyControlled)
									{
										VehicleAILogic aiLogic = SelfVehicle.VehicleAI.AILogic;
										if (aiLogic != null)
										{
											// Replaces the pad value whenever the AI is actively
											// driving; the AI's steering sign is inverted here.
											input = -aiLogic.Steering;
										}
									}
								}
								// END AI CONTROL

								float angularSpeed = input * m_locatorAsset.MaxAngularSpeed;
								angle = angularSpeed * UnityEngine.Time.fixedDeltaTime;
								if (m_locatorAsset.MaxBankingAngle > 0 && m_bankableNode != null)
								{
									float normInput = angularSpeed / m_locatorAsset.MaxAngularSpeed;
									// normInput equals the raw input here, so input 0.5 with
									// MaxBankingAngle 30 targets 15 degrees; the roll is applied
									// on top of the node's initial rotation, so it never
									// accumulates frame to frame.
									float bankingTarget = normInput * m_locatorAsset.MaxBankingAngle;
									UpdateBankingValue(bankingTarget);
									m_bankableNode.Transform.localRotation = Quaternion.Euler(0, 0, -m_bankingAngle) * m_bankableNode.InitialLocalTransform.Rotation;
								}
							
								// Unity's angularVelocity is in radians per second, hence the
								// conversion from degrees.
								m_rigidBody.angularVelocity = angularSpeed * Mathf.Deg2Rad * Vector3.up;
							}
							else
							{
								//2d camera based stick control
								GameplayGamePad gamePad = owningEntrant.Persona.InputCollector.GameplayGamePad;
								Vector3 input = new Vector3(gamePad.GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_X), 0, gamePad.GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y));

								// AI CONTROL IS HERE.
								GDVehicleObject SelfVehicle = m_self.Context.OwnerVehicle;
								if (SelfVehicle != null)
								{
									GDVehicleAIComponent AIComponent = SelfVehicle.VehicleAI;
									if (AIComponent.IsBeingActivelyControlled)
									{
										VehicleAILogic aiLogic = SelfVehicle.VehicleAI.AILogic;
										if (aiLogic != null)
										{
											input = aiLogic.TwinStickSteeringVector;
										}
									}
								}
								// END AI CONTROL

								GenericTransform camTransform = CameraManager.Instance().GetCamera(CameraID.GameCamera0).GetTransform();
								MatrixUtils.ProjectTransformOnGroundUsingUp(ref camTransform, out Vector3 newForward, out Vector3 newRight);
								// Stick axes map onto the camera's forward and right flattened
								// onto the ground, so pushing up moves away from the camera.
								Vector3 newDirection = newForward * input.z + newRight * input.x;

								float targetAngle = VectorUtils.AngleOfVectorInZXPlane(newDirection);
								// Signed yaw change needed to face the stick direction; its sign
								// gives the turn direction used by the clamp below.
								angle = (targetAngle - m_angle).CenterAround(0, 360);

								if (m_locatorAsset.LimitAngularSpeed)
								{
									// Caps the turn per step: MaxAngularSpeed 180 at a 0.02 s
									// fixed step allows 3.6 degrees, so a 10 degree request
									// becomes 3.6.
									float maxAngle = m_locatorAsset.MaxAngularSpeed * UnityEngine.Time.fixedDeltaTime;
									if (Mathf.Abs(angle) > maxAngle)
									{
										angle = angle > 0 ? maxAngle : -maxAngle;
									}
								
									if (m_locatorAsset.MaxBankingAngle > 0 && m_bankableNode != null)
									{
										// Turning the clamped step back into a rate reuses the
										// steering-mode normalisation, so a full-speed turn
										// targets MaxBankingAngle.
										float angularSpeed = angle / UnityEngine.Time.fixedDeltaTime;
										float normInput = angularSpeed / m_locatorAsset.MaxAngularSpeed;
										float bankingTarget = normInput * m_locatorAsset.MaxBankingAngle;
										UpdateBankingValue(bankingTarget);
										m_bankableNode.Transform.localRotation = Quaternion.Euler(0, 0, -m_bankingAngle) * m_bankableNode.InitialLocalTransform.Rotation;
									}
								}

								// Rotation is set directly from m_angle, so angular velocity is
								// zeroed to keep physics from adding its own spin.
								m_rigidBody.angularVelocity = Vector3.zero;
								m_angle = (m_angle + angle).CenterAround(0, 360);
								m_rigidBody.rotation = Quaternion.Euler(0, m_angle, 0);
							}
						}
					}
			
					// While the exclusion timer runs, the forward drive is skipped and the
					// velocity from ApplyExclusionVelocity carries the body for about one second.
					if (m_exclusionBoxMotionTimer > 0)
					{					
						m_exclusionBoxMotionTimer -= UnityEngine.Time.fixedDeltaTime;
					}
					else
					{
						// The body's own vertical velocity is kept, capped below, so falling still
						// works while horizontal motion is overwritten.
						float upwardsVelocity = m_rigidBody.velocity.y;
						Vector3 velocity = m_locatorAsset.ForwardSpeed * (m_rigidBody.rotation * Vector3.forward);
						if (m_locatorAsset.SpeedMultiplier != null)
						{
							if(!m_self.Context.OwnerVehicle.Entrant.Vehicle.VehicleAI.IsAIControlled)
							{
								GDContext context = m_self.Context;
								// An invalid multiplier stops the vehicle instead of leaving it at
								// full ForwardSpeed; AI-controlled vehicles skip the multiplier.
								float speedMultiplier = m_locatorAsset.SpeedMultiplier.GetValueFloat(ref context, out bool speedIsValid);
								if (speedIsValid)
								{
									velocity *= speedMultiplier;
								}
								else
								{
									velocity = Vector3.zero;
								}
							}
						}

						if(m_residualVelocityCountdownTimer > 0)
						{
							// The weight starts at 1 after Reset, giving pure parent velocity, and
							// falls to 0 over one second; at 0.5 the result is halfway between
							// drive and residual velocity.
							velocity = Vector3.Lerp(velocity, m_residualVelocity, m_residualVelocityCountdownTimer);
							m_residualVelocityCountdownTimer -= UnityEngine.Time.fixedDeltaTime;
						}
						velocity.y = Mathf.Min(upwardsVelocity, m_locatorAsset.MaxUpwardsSpeed);
						m_rigidBody.velocity = velocity;

						// Runs after the velocity is assigned, so the soft-body accelerations add
						// to this step's drive rather than being overwritten.
						ApplySoftbodyForces();
					}

					if (m_isOnMovingPlatform)
					{
						// Added once and cleared, so platform velocity applies only while
						// OnCollisionStayLocal keeps reporting contact.
						m_rigidBody.velocity += m_movingPlatformVelocity;
						m_isOnMovingPlatform = false;
					}

					if (m_locatorAsset.MoveParent)
					{
						if (m_self.Context.Parent != null)
						{
							GDContext context = m_self.Context;
							m_self.Context.Parent.SetTransform(new GenericTransform(m_rigidBody.position, m_rigidBody.rotation, Vector3.one), ref context);
						}
					}
				}
				else        // remote object
				{
					// This branch drives no velocity; it only mirrors the body onto the parent and
					// updates banking.
					if (m_locatorAsset.MoveParent)
					{
						if (m_self.Context.Parent != null)
						{
							GDContext context = m_self.Context;
							m_self.Context.Parent.SetTransform(new GenericTransform(m_rigidBody.position, m_rigidBody.rotation, Vector3.one), ref context);
						}
					}

					if(m_locatorAsset.MaxBankingAngle > 0)
					{
						// Remote objects get no input, so banking is derived from the replicated
						// angular velocity, turned from radians to degrees per second.
						float angularSpeed = m_rigidBody.angularVelocity.y * Mathf.Rad2Deg;
						float normInput = angularSpeed / m_locatorAsset.MaxAngularSpeed;
						float bankingTarget = normInput * m_locatorAsset.MaxBankingAngle;
						UpdateBankingValue(bankingTarget);
						if(m_bankableNode != null)
						{
							m_bankableNode.Transform.localRotation = Quaternion.Euler(0, 0, -m_bankingAngle) * m_bankableNode.InitialLocalTransform.Rotation;
						}
					}
				}
			}

            return false;
        }

		private void UpdateBankingValue(float targetBanking)
		{
			// Opposite signs mean the turn is reversing, so the angle unwinds at BankOutSpeed;
			// moving toward a larger same-side target uses BankInSpeed, easing back uses
			// BankOutSpeed. Banking 10, target -5, BankOutSpeed 100, step 0.02 moves 2 degrees to
			// 8.
			if(targetBanking * m_bankingAngle < 0)
			{
				float dt = m_locatorAsset.BankOutSpeed * UnityEngine.Time.fixedDeltaTime;
				float diff = Mathf.Clamp(targetBanking - m_bankingAngle, -dt, dt);
				m_bankingAngle += diff;
			}
			else
			{
				if(Mathf.Abs(targetBanking) > Mathf.Abs(m_bankingAngle))
				{
					float dt = m_locatorAsset.BankInSpeed * UnityEngine.Time.fixedDeltaTime;
					float diff = Mathf.Clamp(targetBanking - m_bankingAngle, -dt, dt);
					m_bankingAngle += diff;
				}
				else
				{
					float dt = m_locatorAsset.BankOutSpeed * UnityEngine.Time.fixedDeltaTime;
					float diff = Mathf.Clamp(targetBanking - m_bankingAngle, -dt, dt);
					m_bankingAngle += diff;
				}
			}
		}

		/// <summary>
		/// Eight yaw offsets 45 degrees apart around the body's facing, forming a full ring of
		/// probe rays.
		/// </summary>
		private static readonly float[] s_softBodyRaycastAngles = {
			-180,
			-135,
			-90,
			-45,
			0,
			45,
			90,
			135
		};

		private void ApplySoftbodyForces()
		{
			if(m_locatorAsset.SoftBody)
			{
				int arrayLen = s_softBodyRaycastAngles.Length;
				
				for(int i = 0; i < arrayLen; ++i)
				{
					Quaternion rot = Quaternion.Euler(0f, s_softBodyRaycastAngles[i], 0f);
					Vector3 dir = rot * m_rigidBody.rotation * Vector3.forward;
					
					int raycastCount = UnityEngine.Physics.RaycastNonAlloc(m_rigidBody.transform.position, dir, m_raycastHit, m_locatorAsset.SoftBodyMaxRadius, 1 << 0 | 1 << 23);
					if (raycastCount > 0)
					{
						int index = m_raycastHit.GetClosestIndex(raycastCount);
						if(index >= 0)
						{
							// Only hits whose normal has y below 0.7 push, so floors and gentle
							// slopes are ignored while steep surfaces repel.
							if(m_raycastHit[index].normal.y < 0.7f)
							{
								float dist = m_raycastHit[index].distance;
								// The curve is sampled at distance over SoftBodyMaxRadius, from 0
								// at the body to 1 at the ray's reach; the flattened push points
								// back along the ray, away from the obstacle.
								float force = m_locatorAsset.SoftBodyForce * m_locatorAsset.SoftBodyForceOverDistance.Evaluate(dist / m_locatorAsset.SoftBodyMaxRadius);
								dir.y = 0;
								m_rigidBody.AddForce(-force * dir, ForceMode.Acceleration);
							}
						}
					}
				}
			}
		}

		public override GenericTransform GetTransform(ref GDContext context, out bool isTransformValid)
        {
            // Reports no valid transform or velocity; motion is carried by the rigidbody.
            isTransformValid = false;
            return new GenericTransform();
        }

        public override Vector3 GetVelocity(ref GDContext context, out bool isVelocityValid)
        {
            isVelocityValid = false;
            return Vector3.zero;
        }

        public override void OnNetworkSerialize(NetworkUtils.Writer writer)
        {
        }

        public override void OnNetworkDeserialize(NetworkUtils.Reader reader)
        {
        }

        public override void ApplyExclusionVelocity(Vector3 velocity)
		{
			m_rigidBody.velocity = velocity;
			// Suspends the forward drive in FixedUpdate for one second of fixed steps so this
			// velocity is not replaced at once.
			m_exclusionBoxMotionTimer = 1;
		}

		public override void OnOwnerDestroyed()
		{
			// Hands the final pose and linear velocity to the parent, with spin cleared, so it
			// continues from where this body stopped.
			if (m_locatorAsset.MoveParent)
			{
				if (m_self.Context.Parent != null)
				{
					GDContext context = m_self.Context;
					GDObject parent = m_self.Context.Parent;
					Engine.GenericTransform transform = new GenericTransform(m_rigidBody.position, m_rigidBody.rotation, Vector3.one);
					parent.SetTransform(transform, ref context);

					Rigidbody rigidBody = parent.GetRigidBody();
					rigidBody.velocity = m_rigidBody.velocity;
					rigidBody.angularVelocity = Vector3.zero;
				}
			}
		}

		public override void OnCollisionStayLocal(GDObject obj, Collision collision)
		{
			base.OnCollisionStayLocal(obj, collision);

			if (obj is GDMovingPlatform movingPlatform)
            {
				m_movingPlatformVelocity = movingPlatform.GetVelocityAtPoint(m_rigidBody.position);
				m_isOnMovingPlatform = true;
			}
		}

		private GDLocatorSimpleVehicle m_locatorAsset;
		private Rigidbody m_rigidBody;
		private ModelNode m_bankableNode;

		private RaycastHit[] m_raycastHit;
		private float m_angle;
		private Vector3 m_residualVelocity;

		private bool m_isOnMovingPlatform;
		private Vector3 m_movingPlatformVelocity;

		private float m_residualVelocityCountdownTimer;
		private float m_exclusionBoxMotionTimer;
		private float m_bankingAngle;
    }
}
