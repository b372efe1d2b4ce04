using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The runtime weapon of a game-design object, made from a weapon entry (see
    /// <see cref="GDObject.AddWeapon"/>). It owns the runtime instances of the weapon's cooldown and
    /// targetting and the component its projectile system names. Each frame it activates the weapon
    /// while the activation input and conditions hold and the cooldown is ready, runs the fail
    /// actions on a press that cannot activate it, and deactivates it as the weapon's flags say.
    /// </summary>
    public class GDWeaponComponent : GDComponent
    {
        /// <summary>
        /// Weapons update after the components of the default order, and before their projectile
        /// systems (one more), which aim with the targetting updated here.
        /// </summary>
        public static readonly int UpdateOrder = 100;

        private GDWeapon m_weapon = null;
        private GDProjectileData m_projectileData = null;
        private GDLaserRenderData m_laserRenderData = null;
        private GDCooldownInstance m_cooldownInstance = null;
        private GDTargettingInstance m_targetting = null;
        private GDProjectileSystemComponent m_projectileSystem = null;
        private bool m_isActive = false;
        private bool m_wasActivationInputHeld = false;

        public GDWeapon WeaponAsset
        {
            get { return m_weapon; }
        }

        /// <summary>
        /// The weapon's own state of its cooldown; null for a weapon without one, which may always fire.
        /// </summary>
        public GDCooldownInstance Cooldown
        {
            get { return m_cooldownInstance; }
        }

        /// <summary>
        /// The weapon's targetting, or null when the weapon targets nothing.
        /// </summary>
        public GDTargettingInstance Targetting
        {
            get { return m_targetting; }
        }

        /// <summary>
        /// The component that the weapon's projectile system names, or null.
        /// </summary>
        public GDProjectileSystemComponent ProjectileSystem
        {
            get { return m_projectileSystem; }
        }

        /// <summary>
        /// How the weapon's projectiles fly and look (the entry's art), or null.
        /// </summary>
        public GDProjectileData ProjectileData
        {
            get { return m_projectileData; }
        }

        /// <summary>
        /// How the weapon's laser beam looks (the entry's art).
        /// </summary>
        public GDLaserRenderData LaserRenderData
        {
            get { return m_laserRenderData; }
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
        /// Runs after every updated component of the default order.
        /// </summary>
        public override int GetUpdateOrder()
        {
            return UpdateOrder;
        }

        /// <summary>
        /// The context the weapon's design assets run in: the one of its object, with the
        /// targetting's target as CurrentTarget.
        /// </summary>
        public GDContext GetWeaponContext()
        {
            GDContext context = m_self.Context;
            if (m_targetting != null)
            {
                context.CurrentTarget = m_targetting.CurrentTarget;
            }
            return context;
        }

        /// <summary>
        /// Makes the weapon of the entry: the instances of its cooldown and targetting, then the
        /// component its projectile system names, linked to this weapon and given the system; both
        /// are then updated by the object.
        /// </summary>
        public void Initialise(GDWeaponEntry entry)
        {
            m_weapon = entry.Weapon;
            m_projectileData = entry.ProjectileData;
            m_laserRenderData = entry.LaserRenderData;
            if (m_weapon.Cooldown != null)
            {
                m_cooldownInstance = m_weapon.Cooldown.CreateInstance(this);
            }
            if (m_weapon.Targetting != null)
            {
                m_targetting = m_weapon.Targetting.CreateInstance(m_self);
            }
            m_self.AddUpdatedComponent(this);
            if (m_weapon.ProjectileSystem != null)
            {
                m_projectileSystem = (GDProjectileSystemComponent)gameObject.AddComponent(m_weapon.ProjectileSystem.ComponentType);
                m_projectileSystem.Weapon = this;
                m_projectileSystem.ProjectileSystemAsset = m_weapon.ProjectileSystem;
                m_self.AddUpdatedComponent(m_projectileSystem);
            }
        }

        /// <summary>
        /// Activates the weapon when it is not temporarily disabled and its cooldown is ready: the
        /// cooldown is used (unless the weapon uses it on deactivation), OnActivate runs and the
        /// projectile system starts. Returns whether the weapon activated.
        /// </summary>
        public bool Activate()
        {
            if (IsTemporarilyDisabled || (m_cooldownInstance != null && !m_cooldownInstance.IsReady()))
            {
                return false;
            }
            if (m_cooldownInstance != null && m_weapon.CooldownUsage == GDWeapon.ECooldownUsage.UseImmediately)
            {
                m_cooldownInstance.Use();
            }
            m_isActive = true;
            GDContext context = GetWeaponContext();
            m_weapon.OnActivate.Execute(ref context);
            if (m_projectileSystem != null)
            {
                m_projectileSystem.Activate();
            }
            return true;
        }

        /// <summary>
        /// Stops an active weapon: the projectile system stops, the cooldown is used if the weapon
        /// uses it on deactivation, and OnDeactivate runs.
        /// </summary>
        public void Deactivate()
        {
            if (!m_isActive)
            {
                return;
            }
            m_isActive = false;
            if (m_projectileSystem != null)
            {
                m_projectileSystem.Deactivate();
            }
            if (m_cooldownInstance != null && m_weapon.CooldownUsage == GDWeapon.ECooldownUsage.UseOnDeactivation)
            {
                m_cooldownInstance.Use();
            }
            GDContext context = GetWeaponContext();
            m_weapon.OnDeactivate.Execute(ref context);
        }

        /// <summary>
        /// Gives the weapon to its object for use: a powerup cooldown gets its charges or time, and
        /// OnEnableWeapon runs.
        /// </summary>
        public void EnableWeapon()
        {
            GDCooldownPowerupInstance powerup = m_cooldownInstance as GDCooldownPowerupInstance;
            if (powerup != null)
            {
                powerup.OnEnableWeapon();
            }
            GDContext context = GetWeaponContext();
            m_weapon.OnEnableWeapon.Execute(ref context);
        }

        /// <summary>
        /// The weapon stops, its cooldown forgets what it held and its projectile system lets go of
        /// what it made.
        /// </summary>
        public override void OnDestroyComponent()
        {
            Deactivate();
            if (m_cooldownInstance != null)
            {
                m_cooldownInstance.OnObjectDestroyed();
            }
            if (m_projectileSystem != null)
            {
                m_projectileSystem.OnDestroyComponent();
            }
        }

        /// <summary>
        /// The frame's update: the targetting, then the cooldown; then an active weapon is
        /// deactivated if a rule says so, or an inactive one is activated while its input is held.
        /// </summary>
        public override void UpdateComponent()
        {
            if (m_targetting != null)
            {
                m_targetting.Update();
            }
            if (m_cooldownInstance != null)
            {
                m_cooldownInstance.Update();
            }
            GDContext context = GetWeaponContext();
            bool inputHeld = m_weapon.ActivationInput != null && m_weapon.ActivationInput.IsFulfilledInternal(ref context);
            bool isValid = !IsTemporarilyDisabled
                && m_weapon.ActivationConditions.AreFulfilled(ref context)
                && (!m_weapon.RequireTargetToActivate || (m_targetting != null && m_targetting.CurrentTarget != null));
            if (m_isActive)
            {
                if (ShouldDeactivate(inputHeld && isValid, ref context))
                {
                    Deactivate();
                }
            }
            else if (inputHeld)
            {
                TryActivate(isValid, !m_wasActivationInputHeld, ref context);
            }
            m_wasActivationInputHeld = inputHeld;
        }

        /// <summary>
        /// An active weapon stops once its object is temporarily disabled or its powerup depleted;
        /// when its activation no longer holds or its cooldown is not ready, if its flags say so; and
        /// when its deactivation conditions (if it has any) are fulfilled.
        /// </summary>
        private bool ShouldDeactivate(bool activation, ref GDContext context)
        {
            if (IsTemporarilyDisabled || IsDepleted)
            {
                return true;
            }
            if (m_weapon.DeactivateWhenActivationIsFalse && !activation)
            {
                return true;
            }
            if (m_weapon.DeactivateWhenCooldownIsNotReady && m_cooldownInstance != null && !m_cooldownInstance.IsReady())
            {
                return true;
            }
            return m_weapon.DeactivationConditions.Length > 0 && m_weapon.DeactivationConditions.AreFulfilled(ref context);
        }

        /// <summary>
        /// While the input is held the weapon activates as soon as it can; a fresh press that cannot
        /// activate it runs the fail actions of the reason, once per press.
        /// </summary>
        private void TryActivate(bool isValid, bool isFreshPress, ref GDContext context)
        {
            if (!isValid)
            {
                if (isFreshPress)
                {
                    m_weapon.OnActivateFailInvalid.Execute(ref context);
                }
            }
            else if (!Activate() && isFreshPress)
            {
                m_weapon.OnActivateFailCooldown.Execute(ref context);
            }
        }

        /// <summary>
        /// The weapon goes with its object.
        /// </summary>
        void OnDestroy()
        {
            if (m_weapon != null)
            {
                OnDestroyComponent();
            }
        }
    }
}
