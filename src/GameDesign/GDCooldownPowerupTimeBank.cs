/*
 * Defines a powerup that grants a bank of time. OnEnableWeapon fills the countdown with the
 * asset's Time, Update drains it by frame time while the owning weapon is active, and each Use
 * drains a further fixed 0.1. The powerup is ready and not depleted while the countdown is above
 * zero, and Reset and destruction set it to zero.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDCooldownPowerupTimeBank : GDCooldown
    {
        [SerializeField]
        [Tooltip("The the time available.")]
        private float m_time = 3;

        public float Time
        {
            get
            {
                return m_time;
            }
        }

        #region GameDesign.GDCooldown implementation
        public override GDCooldownInstance CreateInstance(GDWeaponComponent owner)
        {
            return new GDCooldownPowerupTimeBankInstance(owner, this);
        }
        #endregion
    }

    public class GDCooldownPowerupTimeBankInstance : GDCooldownPowerupInstance
    {
        private float m_countdownTimer = 0.0f;
        private GDCooldownPowerupTimeBank m_powerupTimeBankCooldown = null;

        public GDCooldownPowerupTimeBankInstance(GDWeaponComponent owner, GDCooldownPowerupTimeBank cooldownAsset) : base(owner)
        {
            m_powerupTimeBankCooldown = cooldownAsset;
            m_countdownTimer = 0;
        }

        public override GDCooldown CooldownAsset
        {
            get
            {
                return m_powerupTimeBankCooldown;
            }
        }
        public virtual float CurrentTimer
        {
            get
            {
                return m_countdownTimer;
            }
        }

        /// <summary>
        /// Example: a 3 s bank at 60 fps, with Use called every active frame, loses about 0.1167
        /// per frame and is empty after 26 frames.
        /// </summary>
        public override bool IsReady()
        {
            return m_countdownTimer > 0.0f;
        }

        public override void Use()
        {
            // due to check-order, usage actually always occurs BEFORE the weapon update loop - so we reduce it faster by that amount! HACK!
            m_countdownTimer -= 0.1f;
        }

        public override void Reset()
        {
            m_countdownTimer = 0;
        }

        public override void OnObjectDestroyed()
        {
            Reset();
        }

        public override void Update()
        {
            base.Update();

            if (m_owner.IsActive)
            {
                // The countdown is not clamped and can go below zero; IsReady and IsDepleted both
                // treat any value at or under zero as empty.
                m_countdownTimer -= Time.deltaTime;
            }
        }

        public override void OnEnableWeapon()
        {
            // Overwrites any remaining time rather than adding to it.
            m_countdownTimer = m_powerupTimeBankCooldown.Time;
        }

        public override bool IsDepleted()
        {
            return m_countdownTimer <= 0.0f;
        }
    }
}
