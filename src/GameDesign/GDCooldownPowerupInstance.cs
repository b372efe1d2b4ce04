/*
 * Base for powerup cooldowns that are refilled when the weapon is enabled and can report being
 * used up.
 */
namespace GameDesign
{
    public abstract class GDCooldownPowerupInstance : GDCooldownInstance
    {
        public GDCooldownPowerupInstance(GDWeaponComponent owner) : base(owner)
        {
        }

        public abstract void OnEnableWeapon();
        public abstract bool IsDepleted();
    }
}
