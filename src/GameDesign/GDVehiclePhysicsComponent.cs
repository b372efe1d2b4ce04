using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The physics of a vehicle: each physics step its simulator takes the state of the rigidbody,
    /// relative to the moving platform under it, and an animation may drive the body; each frame
    /// the parts of its model follow (wheels seated on the ground, rolling by the ground they cover
    /// and the front ones steered as the body turns).
    /// </summary>
    public class GDVehiclePhysicsComponent : GDComponent
    {
        private const int c_groundHitCount = 8;

        [SerializeField]
        private VehicleConfig m_vehicleConfig = new VehicleConfig();

        private Rigidbody m_rigidbody;
        private VehicleSimulator m_vehicleSimulator;
        private ModelNodeVehicle[] m_modelNodes;
        private float m_wheelBase;
        private bool m_resetModelNodes = true;
        private AnimationParams m_animation;
        private int m_groundLayerMask;
        private readonly RaycastHit[] m_groundHits = new RaycastHit[c_groundHitCount];

        public Rigidbody Rigidbody { get { return m_rigidbody; } }
        public VehicleSimulator VehicleSimulator { get { return m_vehicleSimulator; } }

        /// <summary>
        /// Has the body follow the animation's key frames from the next physics step on, until it
        /// is stopped.
        /// </summary>
        public void TriggerAnimation(AnimationParams animationParams)
        {
            m_animation = animationParams;
        }

        public void StopAnimation()
        {
            m_animation = null;
        }

        protected override void Awake()
        {
            base.Awake();
            m_rigidbody = GetComponent<Rigidbody>();
            m_vehicleSimulator = new VehicleSimulator(m_vehicleConfig);
            m_groundLayerMask = LayerMask.GetMask("Default", "GameplayObjects");
        }

        /// <summary>
        /// Takes the parts of the model once they are all awake; the wheel base is the distance
        /// from the rear wheels to the front ones along the vehicle.
        /// </summary>
        void Start()
        {
            m_modelNodes = GetComponentsInChildren<ModelNodeVehicle>();
            float front = 0.0f, back = 0.0f;
            int frontCount = 0, backCount = 0;
            for (int i = 0; i < m_modelNodes.Length; ++i)
            {
                float along = transform.InverseTransformPoint(m_modelNodes[i].transform.position).z;
                if (IsFrontWheel(m_modelNodes[i]))
                {
                    front += along;
                    ++frontCount;
                }
                else if (m_modelNodes[i].m_nodeType == ModelNodeVehicle.VehicleNodeType.Wheel_BL || m_modelNodes[i].m_nodeType == ModelNodeVehicle.VehicleNodeType.Wheel_BR)
                {
                    back += along;
                    ++backCount;
                }
            }
            m_wheelBase = frontCount > 0 && backCount > 0 ? front / frontCount - back / backCount : 0.0f;
        }

        void FixedUpdate()
        {
            if (m_rigidbody == null)
            {
                return;
            }
            if (m_animation != null)
            {
                FollowAnimation();
            }
            m_vehicleSimulator.updateFromRigidBody(m_rigidbody, FindPlatformBelow());
        }

        void Update()
        {
            if (m_modelNodes == null || m_rigidbody == null)
            {
                return;
            }
            Vector3 forward = transform.forward;
            float steering = GetSteeringAngle();
            for (int i = 0; i < m_modelNodes.Length; ++i)
            {
                m_modelNodes[i].UpdateNode(m_resetModelNodes);
                m_modelNodes[i].UpdateWheelRollingAndSteering(forward, IsFrontWheel(m_modelNodes[i]) ? steering : 0.0f, 1.0f);
            }
            m_resetModelNodes = false;
        }

        private static bool IsFrontWheel(ModelNodeVehicle node)
        {
            return node.m_nodeType == ModelNodeVehicle.VehicleNodeType.Wheel_FL || node.m_nodeType == ModelNodeVehicle.VehicleNodeType.Wheel_FR;
        }

        /// <summary>
        /// The front wheels' angle (degrees) for the body's turn: tan(angle) = wheel base · yaw rate
        /// / forward speed, so turning on the spot gives full lock and reversing turns them the
        /// other way.
        /// </summary>
        private float GetSteeringAngle()
        {
            BodyState bodyState = m_vehicleSimulator.getBodyState();
            float forwardSpeed = Vector3.Dot(bodyState.m_currentVelocity, transform.forward);
            float yawRate = Vector3.Dot(bodyState.m_currentAngularVelocity, transform.up);
            return Mathf.Sign(forwardSpeed) * Mathf.Atan2(m_wheelBase * yawRate, Mathf.Abs(forwardSpeed)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// The moving platform nearest under the vehicle, within the config's probe distance of the
        /// bottom of its bounds; null when the ground there is not one.
        /// </summary>
        private GDMovingPlatform FindPlatformBelow()
        {
            Vector3 origin = transform.TransformPoint(m_self.Bounds.center);
            float reach = m_self.Bounds.extents.y + m_vehicleConfig.m_GroundProbeDistance;
            int count = Physics.RaycastNonAlloc(origin, -transform.up, m_groundHits, reach, m_groundLayerMask, QueryTriggerInteraction.Ignore);
            GDObject ground;
            bool isOtherOwner;
            m_groundHits.GetClosestIndex(count, m_self, 0.0f, out ground, out isOtherOwner);
            return ground as GDMovingPlatform;
        }

        /// <summary>
        /// Pulls the body toward the state the key frames give for the game time: the position on
        /// the cubic through both key frames' positions and velocities (exact for a constant
        /// acceleration), the rest blended. An error beyond the animation's maximum is snapped
        /// away, a smaller one corrected by its strengths.
        /// </summary>
        private void FollowAnimation()
        {
            VehicleNetworkKeyFrame from = m_animation.m_replicationData.m_keyFrames[0];
            VehicleNetworkKeyFrame to = m_animation.m_replicationData.m_keyFrames[1];
            float span = to.timeStamp - from.timeStamp;
            float t = span > 0.0f ? Mathf.Clamp01(((float)GameTime.Time - from.timeStamp) / span) : 1.0f;
            float t2 = t * t;
            float t3 = t2 * t;
            Vector3 position = (2.0f * t3 - 3.0f * t2 + 1.0f) * from.position + (t3 - 2.0f * t2 + t) * span * from.velocity
                + (3.0f * t2 - 2.0f * t3) * to.position + (t3 - t2) * span * to.velocity;

            Vector3 positionError = position - m_rigidbody.position;
            if (positionError.magnitude > m_animation.maxPositionError)
            {
                m_rigidbody.position += positionError;
                positionError = Vector3.zero;
            }
            Vector3 correction = positionError * m_animation.positionCorrectionStrength;
            if (m_animation.positionSmoothingLimit >= 0.0f && correction.magnitude > m_animation.positionSmoothingLimit)
            {
                correction = correction.normalized * m_animation.positionSmoothingLimit;
            }
            m_rigidbody.velocity = Vector3.Lerp(m_rigidbody.velocity, Vector3.Lerp(from.velocity, to.velocity, t), m_animation.velocityCorrectionStrength) + correction;

            Quaternion orientation = Quaternion.Slerp(from.orientation, to.orientation, t);
            bool snap = Quaternion.Angle(m_rigidbody.rotation, orientation) > m_animation.maxOrientationError;
            m_rigidbody.rotation = snap ? orientation : Quaternion.Slerp(m_rigidbody.rotation, orientation, m_animation.orientationCorrectionStrength);
            m_rigidbody.angularVelocity = Vector3.Lerp(m_rigidbody.angularVelocity, Vector3.Lerp(from.angularVelocity, to.angularVelocity, t), m_animation.angVelCorrectionStrength);
        }
    }
}
