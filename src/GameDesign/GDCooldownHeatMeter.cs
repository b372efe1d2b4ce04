/*
 * Settings for a heat-based cooldown: how long continuous use takes to heat fully and how long the
 * meter takes to cool to empty. CreateInstance pairs them with a weapon in a
 * GDCooldownHeatMeterInstance.
 */
using UnityEngine;

namespace GameDesign
{

    public class GDCooldownHeatMeter : GDCooldown
    {
        [SerializeField] [UnityEngine.Tooltip( "The time it takes to heat up" )]
        private float m_heatUpDuration = 2.0f;
        public float HeatUpDuration => m_heatUpDuration;

        [UnityEngine.Tooltip( "The time it takes to coold down" )]
        [SerializeField] private float m_coolDownDuration = 2.0f;
        public float CoolDownDuration => m_coolDownDuration;

        public override GDCooldownInstance CreateInstance( GDWeaponComponent owner )
        {
            return new GDCooldownHeatMeterInstance( owner, this );
        }
    }

}
