/*
 * Defines a recharging multi-charge cooldown. The asset sets the recharge duration, the charge
 * count, a short lock between uses, and whether firing-rate modifications rescale the recharge;
 * the instance starts full. Use spends a charge and starts the recharge timer only when the pool
 * was full. Update returns one charge each time the timer runs out, starting a new duration until
 * the pool is full again. Readiness needs a charge and an expired inter-charge lock.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDCooldownStandard : GDCooldown
    {
        [SerializeField]
        [Tooltip("The duration of the cooldown")]
        private float m_duration = 2.0f;
        [SerializeField]
        [Tooltip("The number of charges available.")]
        private int m_charges = 1;
        [SerializeField]
        [Tooltip("The cooldown in-between using charges")]
        private float m_interChargeDuration;
        [SerializeField]
        private bool m_scaleWithRateOfFireModification;

        public float Duration
        {
            get
            {
                return m_duration;
            }
        }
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
        public bool ScaleWithRateOfFireModification
        {
            get
            {
                return m_scaleWithRateOfFireModification;
            }
        }

        #region GameDesign.GDCooldown implementation
        public override GDCooldownInstance CreateInstance(GDWeaponComponent owner)
        {
            return new GDCooldownStandardInstance(owner, this);
        }
        #endregion
    }
    
    public class GDCooldownStandardInstance : GDCooldownInstance
    {
        private GDCooldownStandard m_standardCooldown = null;
        private float m_countdownTimer = 0.0f;
        private float m_interChargeCooldownTimer = 0.0f;
        private int m_availableCharges = 0;
        /// <summary>
        /// Recharge duration in effect; equals the asset's Duration unless Update rescales it by a
        /// firing-rate multiplier.
        /// </summary>
        private float m_cooldownDuration;

        public GDCooldownStandardInstance(GDWeaponComponent owner, GDCooldownStandard cooldownAsset) : base(owner)
        {
            m_standardCooldown = cooldownAsset;
            m_availableCharges = m_standardCooldown.Charges;
            m_cooldownDuration = m_standardCooldown.Duration;
        }

        public override GDCooldown CooldownAsset
        {
            get
            {
                return m_standardCooldown;
            }
        }
        public virtual float CurrentTimer
        {
            get
            {
                return m_countdownTimer;
            }
        }
        public virtual int AvailableCharges
        {
            get
            {
                return m_availableCharges;
            }
        }
        public float CooldownDuration
        {
            get 
            {
                return m_cooldownDuration;
            }
        }

        public override bool IsReady()
        {
            return m_availableCharges > 0 && m_interChargeCooldownTimer <= 0;
        }

        public override void Use()
        {
            // The recharge timer starts only on the first use from a full pool, so later uses
            // during a recharge leave the running timer alone and charges return one per duration.
            if (m_availableCharges == m_standardCooldown.Charges)
            {
                m_countdownTimer = m_cooldownDuration;
            }
            // Clamped at zero so repeated calls with no charges cannot go negative.
            m_availableCharges = System.Math.Max(0, m_availableCharges - 1);

            m_interChargeCooldownTimer = m_standardCooldown.InterChargeDuration;
        }

        public override void Reset()
        {
            m_availableCharges = m_standardCooldown.Charges;
            m_countdownTimer = 0;
            m_interChargeCooldownTimer = 0;
        }

        public override void OnObjectDestroyed()
        {
            Reset();
        }

        public override void Update()
        {
            if (m_standardCooldown.ScaleWithRateOfFireModification)
            {
                // make sure we're adjusted to the changing duration.
                float duration = m_standardCooldown.Duration;

                float firingRateMultiplier;
                // Duration is divided by the multiplier: 2 s with multiplier 2 gives 1 s, and with
                // 0.5 gives 4 s.
                if (m_owner.Object.Modifications.IsEnabled(GDModification.FiringRateMultiplier, out firingRateMultiplier))
                {
                    duration = duration / firingRateMultiplier;
                }

                if (duration != m_cooldownDuration)
                {
                    // Keeps the same fraction remaining: 1.5 s left of 2 s becomes 0.75 s left of
                    // 1 s when the duration halves.
                    m_countdownTimer *= (duration / m_cooldownDuration);
                    m_cooldownDuration = duration;
                }
            }

            // The recharge timer ticks only while charges are missing; at full it keeps its
            // leftover value, which the next Use from full overwrites.
            if (m_availableCharges < m_standardCooldown.Charges)
            {
                // The refill check runs before this frame's decrement, so a charge returns on the
                // frame after the timer reaches zero; for 3 charges spent at once with a 2 s
                // duration they return at about 2, 4 and 6 s.
                if (m_countdownTimer <= 0)
                {
                    m_availableCharges += 1;
                    m_countdownTimer += m_cooldownDuration;
                }

                m_countdownTimer = Mathf.Max(0, m_countdownTimer - Time.deltaTime);
            }
            // The inter-charge lock ticks every frame whatever the charge count.
            m_interChargeCooldownTimer = Mathf.Max(0, m_interChargeCooldownTimer - Time.deltaTime);
        }
    }
}
