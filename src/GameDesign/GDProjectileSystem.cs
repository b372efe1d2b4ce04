namespace GameDesign
{
    using UnityEngine;
    using System.Linq;
    using System;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif
    [DebugLogOptions(0xFE6D0E, typeof(GDProjectileSystem), ShowLog = DebugEntryManager.ShowLogMode.On, ShowPropertyLayout = true)]
    [GameAsset(8, Category = "GameDesignProjectileSystem", PrefixWithType = true, RemovePrefix = "GDProjectileSystem")]
    public abstract class GDProjectileSystem : GDElement
    {
        public StringArray MuzzleNodes { get { return m_muzzleNodes; } }
        public string HorizontallyRotatingNode { get { return m_horizontallyRotatingNode; } }
        public string VerticallyRotatingNode { get { return m_verticallyRotatingNode; } }
        public float RecentreSpeed { get { return m_recentreSpeed; } }
        public float AimAssistStrength { get { return m_aimAssistStrength; } }
        public float DefaultDownAngle { get { return m_defaultDownAngle; } }
        public bool AlwaysRotateToTarget { get { return m_alwaysRotateToTarget; } set { m_alwaysRotateToTarget = value; } }
        public float MaxTurretRotationSpeed { get { return m_maxTurretRotationSpeed; } }
        public float RotationShootingThresholdAngle { get { return m_rotationShootingThresholdAngle; } }

        public GDActionArray OnStartFiring { get { return m_onStartFiring; } }
        public GDActionArray OnStopFiring { get { return m_onStopFiring; } }

        [SerializeField, Tooltip("The Model Nodes where the projectiles will be emitted from. If multiple are set, the emit node will cycle every shot")]
        private StringArray m_muzzleNodes = new StringArray(0);

        [SerializeField, Tooltip("The Model Node that will be horizontally rotated to track targets. Can be the same as the vertically rotating node.")]
        private string m_horizontallyRotatingNode;

        [SerializeField, Tooltip("The Model Node that will be vertically rotated to track targets. Can be the same as the horizontally rotating node.")]
        private string m_verticallyRotatingNode;
        [SerializeField, Tooltip("The speed at which the weapon will recentre if the recentering logic is active. Arbitrary units.")]
        private float m_recentreSpeed = 10;
        [SerializeField, Tooltip("The strengh of the aim assist. 0 = no aim assist, 1 = no player input when a valid target exists."), Range(0,1)]
        private float m_aimAssistStrength;
        [SerializeField, Tooltip("The down angle of the weapon when it has no target")]
        private float m_defaultDownAngle = 7.5f;
        [SerializeField, Tooltip("Whether the weapon should rotate towards its target always, or only when active")]
        private bool m_alwaysRotateToTarget = true;
        [SerializeField, Tooltip("The maximum rotation speed of the turret, in degrees per second. 0 disables the limit.")]
        private float m_maxTurretRotationSpeed;
        [SerializeField, Tooltip("If 'Max Turret Rotation Speed' is not 0, specifies the angle threshold between turret direction and input direction within which the weapon will start firing.")]
        private float m_rotationShootingThresholdAngle;

        [SerializeField, ExtendedArrayColour(0x9BDDDB), Tooltip("Called when the weapon starts firing")]
        private GDActionArray m_onStartFiring = new GDActionArray(0);
        [SerializeField, ExtendedArrayColour(0x9BDDDB), Tooltip("Called when the weapon stops firing")]
        private GDActionArray m_onStopFiring = new GDActionArray(0);

        public abstract Type ComponentType { get; }
    }

    public class GDProjectileSystemLaser : GDProjectileSystem
    {
        [SerializeField, Tooltip("Gameplay properties of the laser")]
        private GDLaserGameplayData m_laserProperties = new GDLaserGameplayData();
        public GDLaserGameplayData LaserProperties { get { return m_laserProperties; } }

        public override Type ComponentType { get { return typeof(GDProjectileSystemLaserComponent); } }
    }
}
