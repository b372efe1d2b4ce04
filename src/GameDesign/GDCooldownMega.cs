/*
 * Defines a charge-meter cooldown. The asset holds starting, maximum, required and consumed charge
 * plus a gain per second, and CreateInstance builds a GDCooldownMegaInstance for one weapon. The
 * instance starts at the starting charge and gains charge in Update while its object is
 * player-controllable and active, and through IncreaseMegaCharge from other callers. Gains are
 * scaled by the level's ultimate-charge mutator and clamped to 0..MaxCharge. It is ready once
 * charge reaches ChargeRequiredToUse, and Use subtracts ChargeConsumedOnUse without dropping below
 * zero.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDCooldownMega : GDCooldown
    {
        [SerializeField]
        [Tooltip( "The amount of charge available at the start of a level")]
        private float m_startingCharge = 20;
        [SerializeField]
        [Tooltip( "The maximum charge one can accumulate" )]
        private float m_maxCharge = 120;
        [SerializeField]
        [Tooltip( "The charge required to use the weapon limited by this cooldown" )]
        private float m_chargeRequiredToUse = 100;
        [SerializeField]
        [Tooltip( "How much charge will be consumed upon using this cooldown" )]
        private float m_chargeConsumedOnUse = 100;
        /// <summary>
        /// Charge added per second of game time by Update, before mutator scaling.
        /// </summary>
        [SerializeField]
        private float m_chargeGrantedPerSecond;
        
        public float StartingCharge
        {
            get 
            {
                return m_startingCharge;
            }
        }
        public float MaxCharge
        {
            get 
            {
                return m_maxCharge;
            }
        }
        public float ChargeRequiredToUse
        {
            get 
            {
                return m_chargeRequiredToUse;
            }
        }
        public float ChargeConsumedOnUse
        {
            get 
            {
                return m_chargeConsumedOnUse;
            }
        }
        public float ChargeGrantedPerSecond
        {
            get 
            {
                return m_chargeGrantedPerSecond;
            }
        }

        #region GameDesign.GDCooldown implementation
        public override GDCooldownInstance CreateInstance(GDWeaponComponent owner)
        {
            return new GDCooldownMegaInstance(owner, this);
        }
        #endregion
    }
    
    public class GDCooldownMegaInstance : GDCooldownInstance
    {
        private GDCooldownMega m_megaCooldown = null;
        private float m_charge = 0.0f;
        /// <summary>
        /// While false, IncreaseMegaCharge discards every gain; toggled only through
        /// SetChargeEnabled.
        /// </summary>
        private bool m_chargeEnabled = true;

        public GDCooldownMegaInstance(GDWeaponComponent owner, GDCooldownMega cooldownAsset) : base(owner)
        {
            m_megaCooldown = cooldownAsset;
            m_charge = m_megaCooldown.StartingCharge;
        }

        public override GDCooldown CooldownAsset
        {
            get
            {
                return m_megaCooldown;
            }
        }
        public bool ChargingEnabled
        {
            get
            {
                return m_chargeEnabled;
            }
        }
        public float CurrentCharge
        {
            get
            {
                return m_charge;
            }
        }
        /// <summary>
        /// Fraction of the required charge, capped at 1: required 100 with charge 50 gives 0.5, and
        /// charge 120 gives 1.
        /// </summary>
        public float CurrentChargeRatio
        {
            get
            {
                return Mathf.Min(1.0f, m_charge / m_megaCooldown.ChargeRequiredToUse);
            }
        }

        public override bool IsReady()
        {
            return m_charge >= m_megaCooldown.ChargeRequiredToUse;
        }

        public override void Use()
        {
            // With the defaults, charge 120 minus 100 consumed leaves 20, and charge 100 leaves 0.
            m_charge = Mathf.Max(0.0f, m_charge - m_megaCooldown.ChargeConsumedOnUse);
        }

        public override void Reset()
        {
            // Restores the starting charge rather than zero.
            m_charge = m_megaCooldown.StartingCharge;
        }

        /// <summary>
        /// Charge survives destruction, unlike the standard, powerup and hold-charge instances,
        /// which reset here.
        /// </summary>
        public override void OnObjectDestroyed()
        {
        }

        public override void IncreaseMegaCharge(float amount)
        {
            // Gains count only while charging is enabled and the owning weapon reports not active.
            if (m_chargeEnabled && !m_owner.IsActive)
            {
                // The mutator multiplies the gain: a gain of 5 with a mutator value of 2 adds 10.
                amount *= LevelLoadingContext.Instance().GetMutator(Gameplay.Mutator.MutatorType.UltimateChargeModifier);

                // With the default max of 120, a charge of 115 plus 10 clamps to 120.
                m_charge = Mathf.Clamp(m_charge + amount, 0.0f, m_megaCooldown.MaxCharge);
            }
        }

        public override void Update()
        {
            GDModificationComponent modifications = m_owner.Object.Modifications;
            // Passive gain needs a modification component with PlayerControllable enabled and an
            // Active object status; otherwise nothing accrues this frame.
            if (modifications != null && modifications.IsEnabled(GDModification.PlayerControllable) && m_owner.Object.Status == GDObjectStatus.Active)
            {
                // For example, 2 per second over a 0.5 s frame gives 1, before mutator scaling.
                IncreaseMegaCharge(m_megaCooldown.ChargeGrantedPerSecond * Engine.GameTime.DeltaTime);
            }
        }

        public void SetChargeRatio(float chargeRatio)
        {
            // The ratio is measured against ChargeRequiredToUse and clamped to it, so a ratio of
            // 1.5 with required 100 sets 100 even when MaxCharge is higher.
            m_charge = Engine.GenericUtils.Clamp(chargeRatio * m_megaCooldown.ChargeRequiredToUse, 0.0f, m_megaCooldown.ChargeRequiredToUse);
        }

        public void SetChargeEnabled(bool enabled)
        {
            // Only gates future gains; the current charge is left as it is.
            m_chargeEnabled = enabled;
        }
    }
}
