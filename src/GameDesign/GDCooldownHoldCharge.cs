/*
 * Settings for a cooldown charged by holding: a set of activation conditions and how long they
 * must stay satisfied. CreateInstance returns a GDCooldownHoldChargeInstance bound to the weapon.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDCooldownHoldCharge : GDCooldown
    {
        [SerializeField] [UnityEngine.Tooltip( "The activation conditions" )]
        private GDConditionArray m_activationConditions;
        public GDConditionArray ActivationConditions => m_activationConditions;

        [SerializeField] [UnityEngine.Tooltip( "How much time (in seconds) the activation conditions must be satisfied before triggering the associated action" )]
        private float m_chargeDuration = 100.0f;
        public float ChargeDuration => m_chargeDuration;

        public override GDCooldownInstance CreateInstance( GDWeaponComponent owner )
        {
            return new GDCooldownHoldChargeInstance( owner, this );
        }
    }
}
