/*
 * Wheel node for a vehicle. UpdateNode casts a ray down from above the wheel's rest pose to find
 * the ground, and for rolling wheels it sets suspension travel along the rest local up axis.
 * UpdateWheelRollingAndSteering then spins and steers rolling wheels, or scrolls the track
 * texture, from the ground movement between the last two UpdateNode calls. It should therefore run
 * after UpdateNode each frame. A reset clears the previous hit, so the first frame after it adds
 * no new roll.
 */
using Engine;
using UnityEngine;

public class ModelNodeVerletWheel : ModelNodeVehicle
{
	public enum EWheelType
	{
		Rolling,
		ScrollableTrack,
		HiDetailTrack
	};

	public float TravelMin = -0.333f;
	public float TravelMax = 0.333f;
	public float MaxSteeringAngle = 35f;

	public EWheelType WheelType;
	public float ScrollingFactor = 0.1f;

	public float WheelRadiusOffset = 0.0f;

	private float			m_currentTravel;
	private float			m_currentSteering;

	private float			m_wheelRadius;

	private bool			m_groundHit = false;
	private bool			m_lastGroundHit = false;
	private Vector3			m_groundPos;
	private Vector3			m_lastGroundPos;

	private float			m_wheelDistanceTravelled = 0.0f;
	private float			m_lastDistanceTravelled = 0.0f;

	private Transform		m_parentTransform;

	private int m_layerMask;

	public override void Awake()
	{
		base.Awake();

		m_currentTravel = 0f;
		// Radius is half the mesh height plus the offset, for example extents.y 0.4 + 0.05 = 0.45.
		m_wheelRadius = Bounds.extents.y + WheelRadiusOffset;

		m_parentTransform = this.Transform.parent;

		// Setting the layer mask here!
		m_layerMask = LayerMask.GetMask("Default", "GameplayObjects");
	}

	public override void UpdateNode(bool reset)
	{
		if (reset)
		{
			m_currentTravel = 0f;
			m_currentSteering = 0f;
			m_lastGroundHit = false;
		}
		else
		{
			// The previous frame's hit is shifted into the "last" fields before the new raycast,
			// giving the two samples the roll and scroll distances need.
			m_lastGroundHit = m_groundHit;
			m_lastGroundPos = m_groundPos;
		}

		GenericTransform parentTrans = new GenericTransform(m_parentTransform);

		// Clamping at 0.01 keeps the ray length and world scale above zero for a collapsed parent.
		float parentLossyScaleY = Mathf.Max(0.01f, m_parentTransform.lossyScale.y);

		GenericTransform localTransform = this.InitialLocalTransform;
		// The ray frame is built from the rest local pose, not the current travel, so the ray
		// starts from the same place whatever the suspension state.
		GenericTransform worldTransform = new GenericTransform(parentTrans.TransformPoint(localTransform.Position), parentTrans.Rotation * localTransform.Rotation, Vector3.one * parentLossyScaleY);

		float raycastOffset = 2.0f;

		// Find the terrain!
		RaycastHit hitInfo;

		// Start is TravelMax + 2 above rest along local up, so with the defaults it is 2.333 up.
		var rayStart = worldTransform.TransformPoint((this.TravelMax + raycastOffset) * Vector3.up);
		// With the defaults, radius 0.45 and scale 1, the length is (0.666 + 0.45 + 2) * 1.25 =
		// 3.895. The extra 25% reaches past full droop.
		float raycastLen = ((this.TravelMax - this.TravelMin) + m_wheelRadius + raycastOffset) * parentLossyScaleY * 1.25f;
		m_groundHit = Physics.Raycast(rayStart, -worldTransform.Up, out hitInfo, raycastLen, m_layerMask, QueryTriggerInteraction.Ignore);

		// On a miss this point is not ground, so every later use checks m_groundHit first.
		m_groundPos = hitInfo.point;

		// Only rolling wheels follow the ground
		if (this.WheelType == EWheelType.Rolling)
		{
			if (m_groundHit)
			{
				Vector3 localPos = worldTransform.InverseTransformPoint(m_groundPos);
				// Target is the wheel-centre offset that puts the tyre on the ground. For example,
				// ground at local y -0.6 with radius 0.45 gives travel -0.15.
				float target = localPos.y + m_wheelRadius;
				// At or above TravelMin the wheel snaps to the clamped target, so compression is
				// instant. Below it, the clamp yields TravelMin and the wheel eases down to it
				// instead.
				if (target >= this.TravelMin)
				{
					m_currentTravel = Mathf.Clamp(target, this.TravelMin, this.TravelMax);
				}
				else
				{
					target = Mathf.Clamp(target, this.TravelMin, this.TravelMax);
					m_currentTravel = Tween.FramerateCompensatedTween(m_currentTravel, target, 3.0f, GameTime.DeltaTime);
				}
			}
			else
			{
				// With no ground found, the wheel eases toward full droop at TravelMin.
				m_currentTravel = Tween.FramerateCompensatedTween(m_currentTravel, this.TravelMin, 3.0f, GameTime.DeltaTime);
			}

			Vector3 localOffset = localTransform.Up;
			// Travel is applied from the rest position along the rest up axis, so the offset does
			// not accumulate.
			this.Transform.localPosition = localTransform.Position + m_currentTravel * localOffset;
		}
	}

	public override void UpdateWheelRollingAndSteering(Vector3 forward, float steeringAngle, float timeScale)
	{
		if (this.WheelType == EWheelType.Rolling)
		{
			Quaternion wheelRotation = GetWheelOrientation(ref forward, steeringAngle, timeScale);

			this.Transform.localRotation = wheelRotation;
		}
		else if (this.WheelType == EWheelType.ScrollableTrack)
		{
			float distanceTravelled = GetTrackScrolling(ref forward, timeScale);
			// Renderer.material gives a per-renderer material instance, so only this wheel's
			// texture scrolls.
			this.m_meshRenderer.material.mainTextureOffset = new Vector2(distanceTravelled, 0.0f);
		}
	}

	private Quaternion GetWheelOrientation(ref Vector3 forward, float steeringAngle, float timeScale)
	{
		// Rolling
		Vector3 distanceOffset = Vector3.zero;
		// Roll is counted in revolutions: ground displacement projected on forward, divided by
		// circumference. With radius 0.5 (circumference 3.1416), moving 0.314 straight ahead gives
		// 0.1 revolutions, or 36 degrees, and moving backward gives a negative value.
		if (m_groundHit && m_lastGroundHit)
		{
			distanceOffset = (m_groundPos - m_lastGroundPos) * timeScale;
			float wheelrimference = (m_wheelRadius) * 2.0f * Mathf.PI;
			float distanceTravelled = distanceOffset.magnitude;
			if (distanceTravelled > 0.0f)
			{
				float angle = Vector3.Dot(distanceOffset / distanceTravelled, forward);
				distanceTravelled = angle * distanceTravelled / wheelrimference;
			}

			m_lastDistanceTravelled = distanceTravelled;
		}
		else
		{
			// Without two consecutive hits, the wheel keeps spinning at its last rate while that
			// rate decays toward zero.
			m_lastDistanceTravelled = Tween.FramerateCompensatedTween(m_lastDistanceTravelled, 0.0f, 3.0f, GameTime.DeltaTime * timeScale);
		}

		m_wheelDistanceTravelled += m_lastDistanceTravelled;

		// Accumulated revolutions times 360 gives degrees about local X. The total is never
		// wrapped.
		Quaternion orientation = Quaternion.Euler(m_wheelDistanceTravelled * 360f, 0.0f, 0.0f);

		// Steering
		Quaternion steering = Quaternion.identity;
		float maxSteeringAngle = this.MaxSteeringAngle;
		// Steering is clamped to plus or minus MaxSteeringAngle, then eased at rate 5 so the wheel
		// turns smoothly.
		steeringAngle = Mathf.Clamp(steeringAngle, -maxSteeringAngle, maxSteeringAngle);

		m_currentSteering = Tween.FramerateCompensatedTween(m_currentSteering, steeringAngle, 5.0f, GameTime.DeltaTime * timeScale);

		steering = Quaternion.Euler(0f, m_currentSteering, 0f);

		// Roll is applied first about the axle, then the yaw, so the wheel spins around its own
		// axle while steered.
		orientation = steering * orientation;

		return orientation;
	}

	private float GetTrackScrolling(ref Vector3 forward, float timeScale)
	{
		// Rolling
		Vector3 distanceOffset = Vector3.zero;
		if (m_groundHit && m_lastGroundHit)
		{
			distanceOffset = (m_groundPos - m_lastGroundPos) * timeScale;
		}

		// A zero offset normalizes to zero, so distance is zero. Unlike the rolling path, this is
		// in metres and does not decay.
		float angle = Vector3.Dot(distanceOffset.normalized, forward);
		float distanceTravelled = angle * distanceOffset.magnitude;

		m_wheelDistanceTravelled += distanceTravelled;

		// ScrollingFactor converts metres to texture offset, for example 23 m * 0.1 = 2.3, before
		// Mod with 1.0.
		return FloatExtensions.Mod(m_wheelDistanceTravelled * this.ScrollingFactor, 1.0f);
	}
}
