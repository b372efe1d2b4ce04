using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Per-weapon runtime state for a hold-to-charge cooldown: the weapon is ready once the input
    /// has been held for the asset's ChargeDuration seconds.
    /// </summary>
    public class GDCooldownHoldChargeInstance : GDCooldownInstance
    {
        private GDCooldownHoldCharge m_cooldown = null;
        private float m_charge = 0.0f;
        /// <summary>
        /// True while an input that began during a disabled state is still held, so that press
        /// cannot build charge.
        /// </summary>
        private bool m_inputLocked = false;

        public GDCooldownHoldChargeInstance(GDWeaponComponent owner, GDCooldownHoldCharge cooldownAsset) : base(owner)
        {
            m_cooldown = cooldownAsset;
        }

        public override GDCooldown CooldownAsset
        {
            get
            {
                return m_cooldown;
            }
        }
        public float CurrentCharge
        {
            get
            {
                return m_charge;
            }
        }

        public override bool IsReady()
        {
            // Charge may overshoot ChargeDuration by up to one frame's deltaTime, so the
            // comparison uses >= rather than equality.
            return m_charge >= m_cooldown.ChargeDuration;
        }

        public override void Use()
        {
            // if we hit the charge duration, we reset to 0 on use
            m_charge = 0;            
        }

        public override void Reset()
        {
            m_charge = 0;
        }

        public override void OnObjectDestroyed()
        {
            Reset();
        }

        /// <summary>
        /// Each frame is in exactly one state: disabled, locked, charging, or released. Disabled
        /// wins over every other state.
        /// </summary>
        public override void Update()
        {
            base.Update();

            GDContext context = m_owner.GetWeaponContext();

            // Activation conditions stand in for the charge input. While they hold, the charge
            // grows.
            bool inputActive = m_cooldown.ActivationConditions.AreFulfilled(ref context);

            // if were disabled, clear charge
            if (m_owner.IsTemporarilyDisabled)
            {
                // treat the input as locked
                m_inputLocked = inputActive;
                // Being disabled always drops all stored charge, even when the input is still
                // held.
                m_charge = 0.0f;
            }
            // if the input was locked from a previous state - wait for input to come up before we start increasing the charge
            else if(m_inputLocked)
            {
                // The lock lifts only on the first frame the input is released, so the player must
                // let go and press again.
                m_inputLocked = inputActive;
            }
            else if(inputActive)
            {
                // if input is enabled and the locks disabled, increase
                if(m_charge < m_cooldown.ChargeDuration)
                {
                    // Charging stops as soon as the charge reaches ChargeDuration. For example, a
                    // duration of 1.0 at 60 fps is reached after about 60 held frames.
                    m_charge += Time.deltaTime;
                }
            }
            // if we have no inputs - then charge should decrease if above 0
            else if(m_charge > 0.0f)
            {
                m_charge -= Time.deltaTime;
                if(m_charge < 0.0f)
                {
                    m_charge = 0.0f;
                }
            }
        }
    }
}
