/*
 * Holds one rigid body's kinematic state for a custom solver. updateFromRigidBody loads the state
 * from a Unity Rigidbody, deriving the transforms, centre-of-mass matrix, speeds and the
 * normalised 0..1 tweens. applyDeltaV then integrates velocity changes onto that snapshot without
 * touching the Rigidbody. getLinearVelocityOfPoint and getDeltaVelocityForImpulse read the
 * centre-of-mass matrix, velocities and inverse world inertia tensor those two keep current. An
 * optional moving platform only affects the low-speed tween.
 */
using UnityEngine;
using Engine;

public class BodyState {
	public Matrix4x4 m_currentTransform4x4;
	public Matrix4x4 m_currentInvTransform4x4;
	public Matrix4x4 m_comMatrix;

	public Matrix4x4 m_invWorldInertiaTensor;
	/// <summary>
	/// Diagonal inverse inertia in body axes, built from Rigidbody.inertiaTensor; rotated into
	/// world space by UpdateInvWorldInertiaTensor.
	/// </summary>
	public Matrix4x4 m_invBodyInertiaTensor;

	public Vector3 m_currentPosition;
	public Vector3 m_currentVelocity;
    public Vector3 m_currentHorizontalVelocity;
	public Vector3 m_currentAngularVelocity;

	public Vector3 m_previousVelocity;
	public Vector3 m_previousAngularVelocity;
	
	public Vector3 m_cachedRigidBodyPosition;
	/// <summary>
	/// Velocity from the change in position between fixed steps, rather than the velocity the
	/// Rigidbody reports.
	/// </summary>
	public Vector3 m_derivedRigidBodyVelocity;
	public Vector3 m_derivedRigidBodyAcceleration;
	
	public float m_currentSpeed;
	public float m_currentSpeedTween;
    public float m_currentHorizontalSpeed;
    public float m_currentHorizontalSpeedTween;
    public float m_currentSlideTween;
	public float m_mass;
	public float m_invMass;
	
	/// <summary>
	/// 1 when horizontal speed (less platform speed) is zero, falling linearly to 0 at
	/// m_lowSpeedThreshold.
	/// </summary>
	public float m_lowSpeedTween;

	public float m_maxSpeed;
	public float m_lowSpeedThreshold;

	public bool m_travellingBackwards;

	public Vector4 m_localCoMOffset;

	GameDesign.GDMovingPlatform m_movingPlatform;
	
	public BodyState () {
		reset();
	}
	
	/// <summary>
	/// Every field is a value type except the platform, whose reference is shared with the source
	/// rather than duplicated.
	/// </summary>
	public void CloneFrom (BodyState srcBodyState) {
		 m_currentTransform4x4 = srcBodyState.m_currentTransform4x4;
		 m_currentInvTransform4x4 = srcBodyState.m_currentInvTransform4x4;
		 m_comMatrix = srcBodyState.m_comMatrix;

		 m_invWorldInertiaTensor = srcBodyState.m_invWorldInertiaTensor;
		 m_invBodyInertiaTensor = srcBodyState.m_invBodyInertiaTensor;

		 m_currentPosition = srcBodyState.m_currentPosition;
		 m_currentVelocity = srcBodyState.m_currentVelocity;
		 m_currentHorizontalVelocity = srcBodyState.m_currentHorizontalVelocity;
		 m_currentAngularVelocity = srcBodyState.m_currentAngularVelocity;

		 m_previousVelocity = srcBodyState.m_previousVelocity;
		 m_previousAngularVelocity = srcBodyState.m_previousAngularVelocity;
		
		 m_cachedRigidBodyPosition = srcBodyState.m_cachedRigidBodyPosition;
		 m_derivedRigidBodyVelocity = srcBodyState.m_derivedRigidBodyVelocity;
		 m_derivedRigidBodyAcceleration = srcBodyState.m_derivedRigidBodyAcceleration;
		
		 m_currentSpeed = srcBodyState.m_currentSpeed;
		 m_currentSpeedTween = srcBodyState.m_currentSpeedTween;
		 m_currentHorizontalSpeed = srcBodyState.m_currentHorizontalSpeed;
		 m_currentHorizontalSpeedTween = srcBodyState.m_currentHorizontalSpeedTween;
		 m_currentSlideTween = srcBodyState.m_currentSlideTween;
		 m_mass = srcBodyState.m_mass;
		 m_invMass = srcBodyState.m_invMass;
		
		 m_lowSpeedTween = srcBodyState.m_lowSpeedTween;

		 m_maxSpeed = srcBodyState.m_maxSpeed;
		 m_lowSpeedThreshold = srcBodyState.m_lowSpeedThreshold;

		 m_travellingBackwards = srcBodyState.m_travellingBackwards;

		 m_localCoMOffset = srcBodyState.m_localCoMOffset;
		
		 m_movingPlatform = srcBodyState.m_movingPlatform;
	}
	
	public bool IsOnMovingPlatform () {
		return m_movingPlatform != null;
	}

	/// <summary>
	/// Clears only velocities, speeds, tweens and the platform; transforms, mass, inertia and the
	/// thresholds keep their values.
	/// </summary>
	public void reset (){
		m_currentVelocity = Vector3.zero;
		m_previousVelocity = Vector3.zero;
		m_currentAngularVelocity = Vector3.zero;
		m_currentSpeed = 0;
        m_currentHorizontalSpeed = 0;
        m_currentHorizontalSpeedTween = 0;
		m_currentSpeedTween = 0;
		m_lowSpeedTween = 0;
		m_movingPlatform = null;
	}
		
	/// <summary>
	/// Order matters: m_previousVelocity must be captured before m_currentVelocity is overwritten,
	/// and m_cachedRigidBodyPosition updated only after the derived velocity uses the old one.
	/// </summary>
	public void updateFromRigidBody(Rigidbody rigidbody, bool wasReset){
		m_invBodyInertiaTensor = Matrix4x4.Scale(rigidbody.inertiaTensor).inverse;

		// CoM and orientation
		Quaternion currentOrientation = QuaternionHelper.Normalise(rigidbody.rotation);
		m_currentTransform4x4 = Matrix4x4.TRS(rigidbody.position, currentOrientation, Vector3.one);
		
		m_localCoMOffset = rigidbody.centerOfMass;
		m_comMatrix = m_currentTransform4x4;
		// The centre-of-mass matrix keeps the body's rotation but moves its origin to the local
		// centre of mass transformed into world space.
		Vector3 currentCoMPos = m_comMatrix.MultiplyPoint(m_localCoMOffset);
		MatrixHelper.SetPosition(ref m_comMatrix, currentCoMPos);

		// velocity and angular velocity
		m_previousVelocity = m_currentVelocity;
		m_currentVelocity = rigidbody.velocity;
		
		// After a reset the cached position may be stale, so the derived velocity is seeded from
		// the reported one with zero acceleration.
		if(wasReset){
			m_derivedRigidBodyVelocity = m_currentVelocity;
			m_derivedRigidBodyAcceleration = Vector3.zero;
		} else {
			Vector3 prevDerivedRigidBodyVelocity = m_derivedRigidBodyVelocity;
			// Finite difference, e.g. moving 0.2 units with fixedDeltaTime 0.02 gives 10 units/s.
			m_derivedRigidBodyVelocity = (rigidbody.position - m_cachedRigidBodyPosition) / Time.fixedDeltaTime;
			m_derivedRigidBodyAcceleration = (m_derivedRigidBodyVelocity - prevDerivedRigidBodyVelocity) / Time.fixedDeltaTime;
		}
		
		m_currentPosition = rigidbody.position;
		m_cachedRigidBodyPosition = rigidbody.position;
		
		m_previousAngularVelocity = m_currentAngularVelocity;
		m_currentAngularVelocity = rigidbody.angularVelocity;

		// speed
		m_currentSpeed = m_currentVelocity.magnitude;
		// horizontal speed used for AI
		m_currentHorizontalVelocity = m_currentVelocity;
		// Index 1 is y, so this keeps only the x/z plane component.
		m_currentHorizontalVelocity[1] = 0.0f;
		m_currentHorizontalSpeed = m_currentHorizontalVelocity.magnitude;

		// inv-matrix
		m_currentInvTransform4x4 = m_currentTransform4x4.inverse;
		
		// mass
		m_mass = rigidbody.mass;
		m_invMass = 1.0f / m_mass;
		
		// put speeds into tweens
		m_currentSpeedTween = Mathf.Clamp01(m_currentSpeed / m_maxSpeed);
        m_currentHorizontalSpeedTween = Mathf.Clamp01(m_currentHorizontalSpeed / m_maxSpeed);
		// backwards flag
		m_travellingBackwards = (Vector3.Dot(m_currentVelocity, m_currentTransform4x4.GetColumn(2)) < 0);
		
		// Slide Tween
		Vector3 horizVeloNorm = Vector3.zero;
		float slideAngle = 0.0f;
		m_currentSlideTween = 0.0f;
		if (m_currentHorizontalSpeed > 0.001f)
		{
			horizVeloNorm = m_currentHorizontalVelocity.normalized;
			Vector3 forward = m_currentTransform4x4.GetColumn(2);
			forward[1] = 0.0f; 
			forward = forward.normalized;
			float dotProductOutput = 0.0f;
			dotProductOutput = Vector3.Dot(horizVeloNorm, forward);
			// Taking the absolute value makes reversing straight back count as aligned, so the
			// tween measures only sideways motion: 0 along the forward axis, 1 fully sideways.
			dotProductOutput = Mathf.Abs(dotProductOutput);
			// Keeps Acos inside its domain when rounding pushes the dot product just past 1.
			dotProductOutput = Mathf.Clamp(dotProductOutput, -1.0f, 1.0f);
			slideAngle = Mathf.Acos(dotProductOutput);
			float halfPI = (Mathf.PI / 2.0f);
			// E.g. a dot product of 0.5 gives an angle of π/3, so the tween is (π/3)/(π/2) ≈ 0.67.
			m_currentSlideTween = Mathf.Clamp01(slideAngle / halfPI);
		} 
		
		// low speed
		UpdateLowSpeedTween();
		UpdateInvWorldInertiaTensor();
	}
	
	/// <summary>
	/// Semi-implicit step: velocities are updated first and the new position and orientation are
	/// integrated from them.
	/// </summary>
	public void applyDeltaV(Vector3 deltaLinearVel, Vector3 deltaAngVel, float timeStep){
			
		Vector3 currentPosition = m_currentTransform4x4.GetColumn(3);
		
		// setting velocity
		m_currentVelocity += deltaLinearVel;
		m_currentAngularVelocity += deltaAngVel;
		// only used for AI,
		m_currentHorizontalVelocity = m_currentVelocity;
		m_currentHorizontalVelocity[1] = 0.0f;
		m_currentHorizontalSpeed = m_currentHorizontalVelocity.magnitude;
	
		// setting new position
		Vector3 newPosition = currentPosition + (m_currentVelocity * timeStep);
		
		Quaternion currentOrientation = MatrixHelper.QuaternionFromMatrix(ref m_currentTransform4x4);
		Vector3 angularStep = m_currentAngularVelocity * timeStep;
		float angularStepMag = angularStep.magnitude;
		
		// Skips very small rotations, which also avoids dividing by a near-zero magnitude to get
		// the axis.
		if ((Mathf.Abs(angularStepMag) > 0.001f)){
			Vector3 angularAxis = angularStep / angularStepMag;
			Quaternion deltaQuat = Quaternion.AngleAxis(angularStepMag * Mathf.Rad2Deg, angularAxis);
			// Pre-multiplying applies the step about a world-space axis, matching angular velocity
			// expressed in world space.
			currentOrientation = deltaQuat * currentOrientation; 
		}
		
		currentOrientation = QuaternionHelper.Normalise(currentOrientation);
		
		m_currentTransform4x4 = QuaternionHelper.ToMatrix4x4(newPosition, currentOrientation);
		
		m_currentPosition = newPosition;
		m_currentInvTransform4x4 = m_currentTransform4x4.inverse;
		
		// Setting CoM
		m_comMatrix = m_currentTransform4x4;
		// w must be 1 so the 4x4 multiply adds the translation column.
		m_localCoMOffset.w = 1.0f;
		Vector4 comPosition= m_currentTransform4x4 * m_localCoMOffset;
		MatrixHelper.SetPosition(ref m_comMatrix, comPosition);
		UpdateInvWorldInertiaTensor();
		
		// Set speeds
		m_currentSpeed = (m_currentVelocity).magnitude;
			
		// Both branches compute the same tweens; only the flag differs, and a zero velocity sets
		// it to true here.
		if (Vector3.Dot(m_currentVelocity, m_currentTransform4x4.GetColumn(2)) > 0.0f){
			m_currentSpeedTween = Mathf.Clamp01(m_currentSpeed / m_maxSpeed);
            m_currentHorizontalSpeedTween = Mathf.Clamp01(m_currentHorizontalSpeed / m_maxSpeed);
			m_travellingBackwards = false;
		} else {
			m_currentSpeedTween = Mathf.Clamp01(m_currentSpeed / m_maxSpeed);
            m_currentHorizontalSpeedTween = Mathf.Clamp01(m_currentHorizontalSpeed / m_maxSpeed);
			m_travellingBackwards = true;
		}
		// low speed
		UpdateLowSpeedTween();
	}
	
	/// <summary>
	/// Rigid-body point velocity: v = v_com + ω × r, with r measured from the centre of mass.
	/// </summary>
	public void getLinearVelocityOfPoint(out Vector3 velOut, Vector3 pointPos){
		Vector3 v = m_comMatrix.GetColumn(3);
		v.x = pointPos.x - v.x;
		v.y = pointPos.y - v.y;
		v.z = pointPos.z - v.z;
		
		Vector3 angularVelocity = Vector3.Cross(m_currentAngularVelocity, v);
		velOut = m_currentVelocity + angularVelocity;
	}
	
	/// <summary>
	/// Δv = J / m and Δω = I_world⁻¹ (r × J); e.g. an impulse (0,0,2) on a mass of 4 gives Δv
	/// (0,0,0.5).
	/// </summary>
	public void getDeltaVelocityForImpulse(ref Vector3 deltaLinearVelOut, ref Vector3 deltaAngularVelOut, ref Vector3 impulseIn, ref Vector3 impulsePosIn){
		Vector3 com = m_comMatrix.GetColumn(3);
		com.x = impulsePosIn.x - com.x;
		com.y = impulsePosIn.y - com.y;
		com.z = impulsePosIn.z - com.z;
		
		Vector3 angMomentum = Vector3.Cross(com, impulseIn);
		deltaAngularVelOut = m_invWorldInertiaTensor.MultiplyVector(angMomentum);
		deltaLinearVelOut = impulseIn * m_invMass;
	}
	
	private void UpdateInvWorldInertiaTensor(){
		// set matrix transform to zero position, to remove translation
		Matrix4x4 transformZeroPos = m_currentTransform4x4;
		transformZeroPos.SetColumn(3, new Vector4(0.0f, 0.0f, 0.0f, 1.0f));		
		// For a pure rotation the transpose equals the inverse, which is why the translation is
		// cleared first.
		Matrix4x4 invWorldTransform = transformZeroPos.transpose;
		
		// R · I_body⁻¹ · Rᵀ rotates the body-space inverse tensor into world axes.
		m_invWorldInertiaTensor = transformZeroPos * m_invBodyInertiaTensor * invWorldTransform;
	}
	
	private void UpdateLowSpeedTween(){	
		m_lowSpeedTween = 0.0f;
		
		float thisHorizSpeed = m_currentHorizontalSpeed;
		
		// subtract the moving platform velocity away
		if (m_movingPlatform != null){
			Vector3 platformVelocity = m_movingPlatform.GetVelocityAtPoint(m_currentPosition);
			platformVelocity.y = 0.0f;
			// Only the magnitude of the platform's horizontal velocity is subtracted; a negative
			// result clamps the tween to 1.
			thisHorizSpeed -= platformVelocity.magnitude;
		}
		
		if (thisHorizSpeed < m_lowSpeedThreshold){
			// E.g. threshold 2 and speed 0.5 give 1 − 0.25 = 0.75.
			m_lowSpeedTween = 1.0f - Mathf.Clamp01(thisHorizSpeed / m_lowSpeedThreshold);
		}
	}
	
	public void SetRelativeToMovingPlatform(GameDesign.GDMovingPlatform movingPlatform){	
		m_movingPlatform = movingPlatform;	
	}
}
