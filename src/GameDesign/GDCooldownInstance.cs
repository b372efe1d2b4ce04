/*
 * Abstract runtime state that one weapon keeps for a cooldown asset. Each subclass keeps its own
 * counters, answers IsReady and changes them in Use, Reset, Update and IncreaseMegaCharge, using
 * the owning weapon stored here.
 */
using UnityEngine;

namespace GameDesign
{
    public abstract class GDCooldownInstance
    {
        public abstract GDCooldown CooldownAsset
        {
            get;
        }

        public abstract bool IsReady();
        public abstract void Use();
        public abstract void Reset();
        public abstract void OnObjectDestroyed();

        protected GDWeaponComponent m_owner = null;

        public GDCooldownInstance(GDWeaponComponent owner)
        {
            m_owner = owner;
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Does nothing in the base class, so cooldowns without a charge meter can ignore charge
        /// gains.
        /// </summary>
        public virtual void IncreaseMegaCharge(float amount)
        {
        }
    }
}
