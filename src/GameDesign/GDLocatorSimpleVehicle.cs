using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A locator that drives its object as a small physics vehicle (a remote-controlled car
    /// deployable): it rides forward at a set speed and is steered by its owner, the player's
    /// input or the AI.
    /// </summary>
    public class GDLocatorSimpleVehicle : GDLocator
    {
        /// <summary>
        /// How the owner steers: left/right turning, or pointing the stick where to go (seen
        /// through the game camera).
        /// </summary>
        public enum EControlMethod
        {
            LeftRightSteering,
            TwinStickSteering,
        }

        public EControlMethod ControlMethod { get { return m_controlMethod; } }
        public string BankingNodeName { get { return m_bankingNodeName; } }

        /// <summary>
        /// Degrees per second.
        /// </summary>
        public float MaxAngularSpeed { get { return m_maxAngularSpeed; } }
        public bool LimitAngularSpeed { get { return m_limitAngularSpeed; } }
        public float MaxBankingAngle { get { return m_maxBankingAngle; } }
        public float BankInSpeed { get { return m_bankInSpeed; } }
        public float BankOutSpeed { get { return m_bankOutSpeed; } }
        public float ForwardSpeed { get { return m_forwardSpeed; } }

        /// <summary>
        /// Scales the forward speed of a player's vehicle; none leaves it.
        /// </summary>
        public GDValue SpeedMultiplier { get { return m_speedMultiplier; } }
        public float MaxUpwardsSpeed { get { return m_maxUpwardsSpeed; } }
        public bool MoveParent { get { return m_moveParent; } }
        public bool SoftBody { get { return m_softBody; } }
        public float SoftBodyMaxRadius { get { return m_softBodyMaxRadius; } }
        public float SoftBodyForce { get { return m_softBodyForce; } }
        public AnimationCurve SoftBodyForceOverDistance { get { return m_softBodyForceOverDistance; } }

        [SerializeField]
        private EControlMethod m_controlMethod;

        [SerializeField]
        private string m_bankingNodeName = string.Empty;

        [SerializeField]
        private float m_maxAngularSpeed = 90;

        [SerializeField]
        private bool m_limitAngularSpeed = true;

        [SerializeField]
        private float m_maxBankingAngle;

        [SerializeField]
        private float m_bankInSpeed = 90;

        [SerializeField]
        private float m_bankOutSpeed = 90;

        [SerializeField]
        private float m_forwardSpeed = 10;

        [SerializeField]
        private GDValue m_speedMultiplier;

        [SerializeField]
        private float m_maxUpwardsSpeed = 2;

        [SerializeField]
        private bool m_moveParent;

        [SerializeField]
        private bool m_softBody;

        [SerializeField]
        private float m_softBodyMaxRadius = 1;

        [SerializeField]
        private float m_softBodyForce;

        [SerializeField]
        private AnimationCurve m_softBodyForceOverDistance = new AnimationCurve();

        public override GDLocatorInstance CreateInstance()
        {
            return new GDLocatorSimpleVehicleInstance(this);
        }
    }
}
