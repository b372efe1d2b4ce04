using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The runtime weapon of a game-design object. It owns the runtime instance of its cooldown,
    /// updates it every frame, and asks it whether the weapon may fire when it is activated.
    /// </summary>
    public class GDWeaponComponent : GDComponent
    {
        /// <summary>
        /// The cooldown rules of the weapon; null for a weapon that may always fire.
        /// </summary>
        [SerializeField]
        private GDCooldown m_cooldown = null;

        private GDCooldownInstance m_cooldownInstance = null;
        private bool m_isActive = false;

        /// <summary>
        /// The weapon's own state of its cooldown, made from the cooldown asset when the weapon wakes.
        /// </summary>
        public GDCooldownInstance Cooldown
        {
            get { return m_cooldownInstance; }
        }

        /// <summary>
        /// True from a successful activation until the weapon is deactivated.
        /// </summary>
        public bool IsActive
        {
            get { return m_isActive; }
        }

        /// <summary>
        /// The weapon cannot be used while its object is not active (inactive, teleporting,
        /// disabled, ...).
        /// </summary>
        public bool IsTemporarilyDisabled
        {
            get { return m_self.Status != GDObjectStatus.Active; }
        }

        /// <summary>
        /// True once a powerup cooldown has no charge or time left; never for other cooldowns.
        /// </summary>
        public bool IsDepleted
        {
            get
            {
                GDCooldownPowerupInstance powerup = m_cooldownInstance as GDCooldownPowerupInstance;
                return powerup != null && powerup.IsDepleted();
            }
        }

        /// <summary>
        /// The object that carries the weapon.
        /// </summary>
        public GDObject Object
        {
            get { return m_self; }
        }

        /// <summary>
        /// The context the weapon's design assets run in: the one of its object.
        /// </summary>
        public GDContext GetWeaponContext()
        {
            return m_self.Context;
        }

        /// <summary>
        /// Fires the weapon when it is not temporarily disabled and its cooldown is ready, which
        /// then uses the cooldown. Returns whether the weapon fired.
        /// </summary>
        public bool Activate()
        {
            if (IsTemporarilyDisabled || (m_cooldownInstance != null && !m_cooldownInstance.IsReady()))
            {
                return false;
            }
            if (m_cooldownInstance != null)
            {
                m_cooldownInstance.Use();
            }
            m_isActive = true;
            return true;
        }

        public void Deactivate()
        {
            m_isActive = false;
        }

        /// <summary>
        /// Gives the weapon to its object for use: a powerup cooldown gets its charges or time.
        /// </summary>
        public void EnableWeapon()
        {
            GDCooldownPowerupInstance powerup = m_cooldownInstance as GDCooldownPowerupInstance;
            if (powerup != null)
            {
                powerup.OnEnableWeapon();
            }
        }

        /// <summary>
        /// The weapon stops and its cooldown forgets what it held.
        /// </summary>
        public override void OnDestroyComponent()
        {
            Deactivate();
            if (m_cooldownInstance != null)
            {
                m_cooldownInstance.OnObjectDestroyed();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_cooldown != null)
            {
                m_cooldownInstance = m_cooldown.CreateInstance(this);
            }
        }

        /// <summary>
        /// The frame's update of the cooldown. An active weapon stops once its object is
        /// temporarily disabled or its powerup is depleted.
        /// </summary>
        void Update()
        {
            if (m_cooldownInstance != null)
            {
                m_cooldownInstance.Update();
            }
            if (m_isActive && (IsTemporarilyDisabled || IsDepleted))
            {
                Deactivate();
            }
        }
    }
}
