/*
 * Tracks a weapon's heat from 0 to 1. Heat rises while the owner is active; once it reaches 1, the
 * instance locks into overheating until the heat has cooled back to 0. IsReady is false while heat
 * is at 1 or while overheating. Use adds a small fixed burst, and Reset (also run on object
 * destruction) clears both the heat and the overheating flag.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    public class GDCooldownHeatMeterInstance : GDCooldownInstance
    {
        #region Data

        private GDCooldownHeatMeter m_cooldownAsset;
        public override GDCooldown CooldownAsset => m_cooldownAsset;

      public float HeatTween => m_heatTween;
      private float              m_heatTween;
      public GDCooldownHeatMeterInstance( GDWeaponComponent owner, GDCooldownHeatMeter cooldownAsset )
          : base( owner )
      {
          m_cooldownAsset = cooldownAsset;
      }

      private bool               m_isOverheating;
        public bool IsOverheating => m_isOverheating;
      #endregion

      #region GDCooldown

      public override bool IsReady()
      {
          return m_heatTween < 1.0f && !m_isOverheating;
      }

      public override void Use()
      {
          // Each use adds 0.1 divided by the heat-up duration (0.05 at 2 s), clamped to 1.
          // Reaching 1 here does not set overheating; only Update does that, on an active call.
          m_heatTween = Mathf.Clamp01( m_heatTween + 0.1f / m_cooldownAsset.HeatUpDuration );
      }

      public override void Reset()
      {
          m_heatTween = 0.0f;
          m_isOverheating = false;
      }

      public override void OnObjectDestroyed()
      {
          Reset();
        }

      public override void Update()
        {
            if( m_owner.IsActive && m_isOverheating == false )
            {
                m_heatTween = Mathf.Clamp01( m_heatTween + GameTime.DeltaTime / m_cooldownAsset.HeatUpDuration );

                // Clamp01 returns exactly 1 at the cap, so exact equality is reliable here.
                if( m_heatTween == 1.0f )
                {
                    m_isOverheating = true;
                }
            }
            else if( m_heatTween > 0 )
            {
                // This branch runs when the owner is inactive or overheating. With a cool-down
                // duration of 2, heat falls from 1 to 0 in 2 s.
                m_heatTween = Mathf.Clamp01( m_heatTween - GameTime.DeltaTime / m_cooldownAsset.CoolDownDuration );
            }
            else
            {
                // Overheating clears only on the update after the heat has reached 0, so an
                // overheated weapon must cool completely before it is ready again.
                m_isOverheating = false;
            }
        }
        #endregion
    }

}
