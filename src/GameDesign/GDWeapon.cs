/*
 * Serialized description of a weapon. It covers targetting, activation input and conditions,
 * action lists for activation, deactivation, failures, kills and hits, cooldown, critical hit
 * values and projectile system. Every field is exposed through a read-only property. DebugDraw
 * draws only some of the condition and action arrays, and the checksum covers only the critical
 * hit multiplier.
 */
using Engine;
using UnityEngine;
using OnlineServices.Utility;

namespace GameDesign
{
    [Engine.GameAsset(8, Category = "GameDesignWeapon", PrefixWithType = true, RemovePrefix = "GDWeapon")]
    [Engine.DebugLogOptions(0x43E0DC, typeof(GDWeapon), ShowPropertyLayout = true, ShowLog = DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator = false)]
    public class GDWeapon : GDElement, IChecksumable
    {
        /// <summary>
        /// Stored in m_cooldownUsage, which defaults to UseImmediately. This class only exposes the
        /// choice and does not act on it.
        /// </summary>
        public enum ECooldownUsage
        {
            UseImmediately,
            UseOnDeactivation
        };

        public GDTargetting Targetting { get { return m_targetting; } }
        public bool RequireTargetToActivate { get { return m_requireTargetToActivate; } }

        public bool TriggersDisplayOnMiniMap { get { return m_triggersDisplayOnMiniMap; } }

        public GDConditionInputActive ActivationInput { get { return m_activationInput; } }

        public GDConditionArray ActivationConditions { get { return m_activationConditions; } }
        public bool DeactivateWhenActivationIsFalse { get { return m_deactivateWhenActivationIsFalse; } }
        public bool DeactivateWhenCooldownIsNotReady { get { return m_deactivateWhenCooldownIsNotReady; } }

        public GDConditionArray DeactivationConditions { get { return m_deactivationConditions; } }

        public GDConditionArray AIActiviationConditions { get { return m_AIActivation; } }

        public GDActionArray OnActivate { get { return m_onActivate; } }
        public GDActionArray OnDeactivate { get { return m_onDeactivate; } }
        public GDActionArray OnActivateFailCooldown { get { return m_onActivateFailCooldown; } }
        public GDActionArray OnActivateFailInvalid { get { return m_onActivateFailInvalid; } }
        public GDActionArray OnKillObject { get { return m_onKillObject; } }

        public GDCooldown Cooldown { get { return m_cooldown; } }
        public ECooldownUsage CooldownUsage { get { return m_cooldownUsage; } }

        public bool CanCriticallyHit { get { return m_canCriticallyHit; } }
        public float CriticalHitMultiplier { get { return m_criticalHitMultiplier; } }

        public GDProjectileSystem ProjectileSystem
        {
            get { return m_projectileSystem; }
        }

        public GDObjectFilter WeaponColliderTargetFilter
        {
            get { return m_weaponColliderTargetFilter; }
        }

        public GDActionArray OnWeaponColliderHit
        {
            get { return m_onWeaponColliderHit; }
        }

        public GDActionArray OnCustomHitEvent
        {
            get { return m_onCustomHitEvent; }
        }

        public GDActionArray OnEnableWeapon
        {
            get { return m_onEnableWeapon; }
        }

        public GDActionArray OnDisableWeapon
        {
            get { return m_onDisableWeapon; }
        }

        /// <summary>
        /// Null by default, so a weapon asset has no targetting unless one is assigned.
        /// </summary>
        [SerializeField] private GDTargetting m_targetting = null;
        [SerializeField] private bool m_requireTargetToActivate;

        [SerializeField] private bool m_triggersDisplayOnMiniMap = true;

        [SerializeField] private GDConditionInputActive m_activationInput = null;

        /// <summary>
        /// The colour attribute values group the arrays visually. Activation and deactivation
        /// conditions share one value, the action arrays share another, and AI activation has its
        /// own.
        /// </summary>
        [ExtendedArrayColour(0xc42525)]
        [SerializeField] private GDConditionArray m_AIActivation = new GDConditionArray(0);

        [ExtendedArrayColour(0xfff8cc)]
        [SerializeField] private GDConditionArray m_activationConditions = new GDConditionArray(0);
        /// <summary>
        /// Both deactivation flags default to false.
        /// </summary>
        [SerializeField] private bool m_deactivateWhenActivationIsFalse = false;
        [SerializeField] private bool m_deactivateWhenCooldownIsNotReady = false;
        [ExtendedArrayColour(0xfff8cc)]
        [SerializeField] private GDConditionArray m_deactivationConditions = new GDConditionArray(0);

        [ExtendedArrayColour(0x9bdddb)]
        [SerializeField] private GDActionArray m_onActivate = new GDActionArray(0);
        [SerializeField]
        [ExtendedArrayColour(0x9bdddb)]
        private GDActionArray m_onDeactivate = new GDActionArray(0);
        [ExtendedArrayColour(0x9bdddb)]
        [SerializeField] private GDActionArray m_onActivateFailCooldown = new GDActionArray(0);
        [ExtendedArrayColour(0x9bdddb)]
        [SerializeField] private GDActionArray m_onActivateFailInvalid = new GDActionArray(0);

        [ExtendedArrayColour(0x9bdddb)]
        [SerializeField] private GDActionArray m_onKillObject = new GDActionArray(0);

        /// <summary>
        /// Null when unset. The usage setting next to it defaults to UseImmediately.
        /// </summary>
        [SerializeField] private GDCooldown m_cooldown = null;
        [SerializeField] private ECooldownUsage m_cooldownUsage = ECooldownUsage.UseImmediately;

        /// <summary>
        /// Critical hits are allowed by default with a multiplier of 2, so under the tooltip's rule
        /// a 40 damage hit deals 80 when critical.
        /// </summary>
        [SerializeField] private bool m_canCriticallyHit = true;
        [Tooltip("The any damage or healing done will be multiplied by this value if it is a critical strike.")]
        [SerializeField] private float m_criticalHitMultiplier = 2.0f;

        [SerializeField] private GDProjectileSystem m_projectileSystem;

        [Tooltip("Optional: objects that will trigger the weapon colliders. Leaving it empty will consider all GDObjects as valid targets")]
        [SerializeField] private GDObjectFilter m_weaponColliderTargetFilter = null;

        [Tooltip("Action to take on a GDObject that intersects the weapon colliders. Use CurrentTarget to refer to the hit object in subsequent actions.")]
        [SerializeField] private GDActionArray m_onWeaponColliderHit = new GDActionArray(0);
        [Tooltip("Action to take when a custom hit event occurs. Use Current Position to trigger an effect at that location")]
        [SerializeField] private GDActionArray m_onCustomHitEvent = new GDActionArray(0);
        [SerializeField] private GDActionArray m_onEnableWeapon = new GDActionArray(0);
        [SerializeField] private GDActionArray m_onDisableWeapon = new GDActionArray(0);

        /// <summary>
        /// Draws the base element, then the activation and deactivation conditions, the activate
        /// and deactivate actions, and finally the AI activation conditions. The failure, kill,
        /// hit, custom hit and enable or disable action lists are not drawn here.
        /// </summary>
        public override void DebugDraw(ref GDContext context)
        {
            base.DebugDraw(ref context);

            m_activationConditions.DebugDraw(ref context);
            m_deactivationConditions.DebugDraw(ref context);
            m_onActivate.DebugDraw(ref context);
            m_onDeactivate.DebugDraw(ref context);
            m_AIActivation.DebugDraw(ref context);
        }

        /// <summary>
        /// Only the critical hit multiplier is hashed, so two weapons that differ in any other
        /// field add the same value to the checksum.
        /// </summary>
        public void AppendToChecksum(SDBMHash hash)
        {
            hash.Append(m_criticalHitMultiplier);
        }
    }
}
