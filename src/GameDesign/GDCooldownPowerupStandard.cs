/*
 * Defines a charge-count powerup cooldown. The asset sets the number of charges and the pause
 * between uses, and its instance starts empty until OnEnableWeapon loads the full count. Each Use
 * spends one charge and restarts the inter-charge timer, which Update counts down to zero. It is
 * ready only with a charge left and the timer expired, depleted at zero charges, and Reset or
 * destruction empties it again.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDCooldownPowerupStandard : GDCooldown
    {
        [SerializeField]
        [Tooltip("The number of charges available.")]
        private int m_charges = 1;
        [SerializeField]
        [Tooltip("The cooldown in-between using charges")]
        private float m_interChargeDuration;

        public int Charges
        {
            get
            {
                return m_charges;
            }
        }
        public float InterChargeDuration
        {
            get
            {
                return m_interChargeDuration;
            }
        }

        #region GameDesign.GDCooldown implementation
        public override GDCooldownInstance CreateInstance(GDWeaponComponent owner)
        {
            return new GDCooldownPowerupStandardInstance(owner, this);
        }
        #endregion
    }

    public class GDCooldownPowerupStandardInstance : GDCooldownPowerupInstance
    {
        private GDCooldownPowerupStandard m_powerupStandardCooldown = null;
        private int m_availableCharges = 0;
        private float m_interChargeCooldownTimer = 0.0f;

        public GDCooldownPowerupStandardInstance(GDWeaponComponent owner, GDCooldownPowerupStandard cooldownAsset) : base(owner)
        {
            m_powerupStandardCooldown = cooldownAsset;
            // Starts empty; charges arrive only through OnEnableWeapon.
            m_availableCharges = 0;
        }

        public override GDCooldown CooldownAsset
        {
            get
            {
                return m_powerupStandardCooldown;
            }
        }
        public virtual float CurrentTimer
        {
            get
            {
                return m_interChargeCooldownTimer;
            }
        }
        public virtual int AvailableCharges
        {
            get
            {
                return m_availableCharges;
            }
        }

        public override bool IsReady()
        {
            // Example: with 2 charges and a 0.5 s inter-charge duration, the first use is allowed
            // and the second waits until 0.5 s of frame time has passed.
            return m_availableCharges > 0 && m_interChargeCooldownTimer <= 0.0f;
        }

        public override void Use()
        {
            // Clamped at zero so extra calls cannot go negative and IsDepleted keeps matching
            // exactly zero.
            m_availableCharges = System.Math.Max(0, m_availableCharges - 1);
            m_interChargeCooldownTimer = m_powerupStandardCooldown.InterChargeDuration;
        }

        public override void Reset()
        {
            m_availableCharges = 0;
        }

        public override void OnObjectDestroyed()
        {
            Reset();
        }

        public override void Update()
        {
            // Only the pause timer runs down here; spent charges never come back in Update.
            m_interChargeCooldownTimer = Mathf.Max(0.0f, m_interChargeCooldownTimer - Time.deltaTime);
        }

        public override void OnEnableWeapon()
        {
            // Replaces any leftover charges with the full count rather than adding to them.
            m_availableCharges = m_powerupStandardCooldown.Charges;
        }

        public override bool IsDepleted()
        {
            return m_availableCharges == 0;
        }
    }
}
