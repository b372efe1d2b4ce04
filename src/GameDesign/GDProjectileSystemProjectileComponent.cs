using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The runtime of a projectile weapon and of a shape weapon (both assets name this component).
    /// While active it shoots from its muzzle nodes (in turn) at the asset's rate of fire, shot
    /// after shot of a clip, then reloads. A projectile shot emits projectiles through the pool it
    /// owns, and the gameplay data's actions run on what they meet; a shape shot runs OnHitTarget
    /// on every valid target inside the shape at once.
    /// </summary>
    public class GDProjectileSystemProjectileComponent : GDProjectileSystemComponent, IGDProjectileEventReceiver
    {
        private const int c_rateOfFireFlag = (int)GDProjectileGameplayData.ERoFModificationAppliesTo.RateOfFire;
        private const int c_reloadTimeFlag = (int)GDProjectileGameplayData.ERoFModificationAppliesTo.ReloadTime;

        private GDProjectileSystemProjectile m_projectileAsset = null;
        private GDProjectileSystemShape m_shapeAsset = null;
        private GDProjectilePool m_pool = null;
        private readonly List<GDObject> m_targets = new List<GDObject>();
        private int m_muzzleIndex = 0;

        /// <summary>
        /// Time until the next shot may go; 0 when one may go now.
        /// </summary>
        private float m_shotTimer = 0.0f;
        private int m_shotsLeftInClip = 0;
        private float m_reloadTimer = 0.0f;
        private bool m_isWaitingForReturn = false;
        private bool m_isFiringClip = false;

        /// <summary>
        /// Set once, after <see cref="GDProjectileSystemComponent.Weapon"/>: it finds the nodes, fills
        /// the clip and, for a projectile weapon, makes the pool of its projectiles (with the
        /// weapon's projectile data, or rays of the default ballistic flight without it).
        /// </summary>
        public override GDProjectileSystem ProjectileSystemAsset
        {
            get { return m_projectileSystemAsset; }
            set
            {
                m_projectileSystemAsset = value;
                m_projectileAsset = value as GDProjectileSystemProjectile;
                m_shapeAsset = value as GDProjectileSystemShape;
                InitialiseNodes();
                m_shotsLeftInClip = ShotsInClip;
                if (m_projectileAsset != null)
                {
                    GDProjectileGameplayData gameplay = m_projectileAsset.ProjectileProperties;
                    GDProjectileData data = m_weapon.ProjectileData != null ? m_weapon.ProjectileData : ScriptableObject.CreateInstance<GDProjectileData>();
                    m_pool = new GDProjectilePool(m_self, gameObject, gameplay, data, this, gameplay.MaxProjectileCount);
                }
            }
        }

        /// <summary>
        /// The projectiles of a projectile weapon; null for a shape weapon.
        /// </summary>
        public GDProjectilePool Pool
        {
            get { return m_pool; }
        }

        /// <summary>
        /// The speed projectiles leave at; a shape reaches its targets at once.
        /// </summary>
        public override float ProjectileSpeed
        {
            get { return m_projectileAsset != null ? m_projectileAsset.ProjectileProperties.Speed : float.PositiveInfinity; }
        }

        private float RateOfFire
        {
            get { return m_projectileAsset != null ? m_projectileAsset.ProjectileProperties.RateOfFire : m_shapeAsset.RateOfFire; }
        }

        private int RateOfFireModificationAppliesTo
        {
            get { return m_projectileAsset != null ? (int)m_projectileAsset.ProjectileProperties.RateOfFireModificationAppliesTo : (int)m_shapeAsset.RateOfFireModificationAppliesTo; }
        }

        private float ReloadTime
        {
            get { return m_projectileAsset != null ? m_projectileAsset.ReloadTime : m_shapeAsset.ReloadTime; }
        }

        private int ShotsInClip
        {
            get { return m_projectileAsset != null ? m_projectileAsset.ShotsInClip : m_shapeAsset.ShotsInClip; }
        }

        private bool FireAllClip
        {
            get { return m_projectileAsset != null ? m_projectileAsset.FireAllClip : m_shapeAsset.FireAllClip; }
        }

        private bool ForceDirectionTowardsTarget
        {
            get { return m_projectileAsset != null ? m_projectileAsset.ForceDirectionTowardsTarget : m_shapeAsset.ForceDirectionTowardsTarget; }
        }

        private GDActionArray OnFire
        {
            get { return m_projectileAsset != null ? m_projectileAsset.OnFire : m_shapeAsset.OnFire; }
        }

        private GDActionArray OnReload
        {
            get { return m_projectileAsset != null ? m_projectileAsset.OnReload : m_shapeAsset.OnReload; }
        }

        /// <summary>
        /// Starts firing; the asset's OnStartFiring runs.
        /// </summary>
        public override void Activate()
        {
            if (!m_isActive)
            {
                base.Activate();
                GDContext context = m_weapon.GetWeaponContext();
                m_projectileSystemAsset.OnStartFiring.Execute(ref context);
            }
        }

        /// <summary>
        /// Stops firing (a clip fired whole goes on); the asset's OnStopFiring runs.
        /// </summary>
        public override void Deactivate()
        {
            if (m_isActive)
            {
                base.Deactivate();
                GDContext context = m_weapon.GetWeaponContext();
                m_projectileSystemAsset.OnStopFiring.Execute(ref context);
            }
        }

        /// <summary>
        /// The projectiles in flight and their drawings go.
        /// </summary>
        public override void OnDestroyComponent()
        {
            if (m_pool != null)
            {
                m_pool.OnDestroy();
                m_pool = null;
            }
        }

        /// <summary>
        /// The frame's update, after the weapon's: the projectiles fly, the turret turns toward the
        /// aim, then the shots due go.
        /// </summary>
        public override void UpdateComponent()
        {
            if (m_pool != null)
            {
                m_pool.Update();
            }
            Vector3 aimingDirection;
            Vector3 targettingDirection;
            bool isTargettingDirectionValid;
            UpdateDirections(m_self.CachedForward, ProjectileSpeed, out aimingDirection, out targettingDirection, out isTargettingDirectionValid);
            bool isShootingAngleValid;
            UpdateNodesRotation(aimingDirection, targettingDirection, isTargettingDirectionValid, out isShootingAngleValid);
            UpdateFiring(isShootingAngleValid);
        }

        /// <summary>
        /// Once every object has moved: dead projectiles go back to the pool and the live ones are
        /// drawn where they are.
        /// </summary>
        void LateUpdate()
        {
            if (m_pool != null)
            {
                m_pool.LateUpdate();
            }
        }

        protected override Vector3 GetMuzzlePosition()
        {
            return m_muzzleNodes[m_muzzleIndex].Transform.position;
        }

        /// <summary>
        /// Counts the reload down, then shoots every shot due while the weapon is active (or a clip
        /// fired whole is not empty), the turret points close enough, and the clip has shots.
        /// </summary>
        private void UpdateFiring(bool isShootingAngleValid)
        {
            float deltaTime = GameTime.DeltaTime;
            if (m_reloadTimer > 0.0f)
            {
                m_reloadTimer -= deltaTime;
                if (m_reloadTimer <= 0.0f)
                {
                    m_reloadTimer = 0.0f;
                    m_shotsLeftInClip = ShotsInClip;
                }
            }
            float interval = 1.0f / (RateOfFire * FiringRateMultiplier(c_rateOfFireFlag));
            m_shotTimer -= deltaTime;
            while ((m_isActive || m_isFiringClip) && isShootingAngleValid && m_shotTimer <= 0.0f && CanShoot() && interval > 0.0f)
            {
                Shoot();
                m_shotTimer += interval;
            }
            if (m_shotTimer < 0.0f)
            {
                m_shotTimer = 0.0f;
            }
        }

        private bool CanShoot()
        {
            return m_reloadTimer <= 0.0f && !m_isWaitingForReturn && (ShotsInClip <= 0 || m_shotsLeftInClip > 0);
        }

        /// <summary>
        /// One shot from the current muzzle, along its forward (or toward the target when the asset
        /// forces it): OnFire runs at the muzzle, then the shot goes; then the next muzzle's turn.
        /// The last shot of a clip starts the reload (or waits for the projectile's return).
        /// </summary>
        private void Shoot()
        {
            ModelNode muzzle = m_muzzleNodes[m_muzzleIndex];
            Vector3 position = GetMuzzlePosition();
            Vector3 direction = muzzle.Transform.forward;
            GDObject target = m_weapon.Targetting != null ? m_weapon.Targetting.CurrentTarget : null;
            if (ForceDirectionTowardsTarget && target != null && target.CachedCentre != position)
            {
                direction = (target.CachedCentre - position).normalized;
            }
            m_muzzleIndex = (m_muzzleIndex + 1) % m_muzzleNodes.Count;

            GDContext context = m_weapon.GetWeaponContext();
            context.CurrentPosition = position;
            context.CurrentRotation = Quaternion.LookRotation(direction);
            OnFire.Execute(ref context);
            if (m_shapeAsset != null)
            {
                HitTargetsInShape(position, direction, ref context);
            }
            else
            {
                EmitProjectiles(position, direction);
            }

            if (ShotsInClip > 0)
            {
                --m_shotsLeftInClip;
                m_isFiringClip = FireAllClip && m_shotsLeftInClip > 0;
                if (m_shotsLeftInClip <= 0)
                {
                    if (m_projectileAsset != null && m_projectileAsset.StartReloadWhenProjectileReturns)
                    {
                        m_isWaitingForReturn = true;
                    }
                    else
                    {
                        StartReload();
                    }
                }
            }
        }

        /// <summary>
        /// OnReload runs, and the clip fills once the reload time (shortened by a firing-rate
        /// modification when the asset says so) has passed.
        /// </summary>
        private void StartReload()
        {
            m_isWaitingForReturn = false;
            m_reloadTimer = ReloadTime / FiringRateMultiplier(c_reloadTimeFlag);
            if (m_reloadTimer <= 0.0f)
            {
                m_reloadTimer = 0.0f;
                m_shotsLeftInClip = ShotsInClip;
            }
            GDContext context = m_weapon.GetWeaponContext();
            OnReload.Execute(ref context);
        }

        /// <summary>
        /// The object's firing-rate multiplier when the asset applies it to that part, else 1.
        /// </summary>
        private float FiringRateMultiplier(int appliesTo)
        {
            float multiplier;
            if ((RateOfFireModificationAppliesTo & appliesTo) != 0
                && m_self.Modifications != null
                && m_self.Modifications.IsEnabled(GDModification.FiringRateMultiplier, out multiplier)
                && multiplier > 0.0f)
            {
                return multiplier;
            }
            return 1.0f;
        }

        /// <summary>
        /// The shot's projectiles, each spread, at the speed give or take its randomness, with the
        /// carrier's velocity when the asset says so; each lives as long as the range takes at the
        /// base speed.
        /// </summary>
        private void EmitProjectiles(Vector3 position, Vector3 direction)
        {
            GDProjectileGameplayData gameplay = m_projectileAsset.ProjectileProperties;
            Vector3 inheritedVelocity = InheritedVelocity(direction);
            float lifetime = gameplay.Range / gameplay.Speed;
            for (int i = 0; i < gameplay.ProjectilesInShot; ++i)
            {
                Vector3 shotDirection = Spread(direction, gameplay);
                float speed = gameplay.Speed * (1.0f + Random.Range(0.0f, gameplay.SpeedRandomnessPercent) / 100.0f);
                m_pool.EmitProjectile(position, shotDirection * speed + inheritedVelocity, shotDirection, lifetime, 0.0f);
            }
        }

        /// <summary>
        /// Full: the carrier's whole velocity. Predictive: only its part along the shot, so the shot
        /// stays on the line it was aimed along.
        /// </summary>
        private Vector3 InheritedVelocity(Vector3 direction)
        {
            if (!m_projectileAsset.InheritVelocity)
            {
                return Vector3.zero;
            }
            Vector3 velocity = m_self.GetVelocity();
            if (m_projectileAsset.InheritVelocityMode == GDProjectileSystemProjectile.EInheritVelocityMode.Predictive)
            {
                return direction * Vector3.Dot(velocity, direction);
            }
            return velocity;
        }

        /// <summary>
        /// A direction within the spread angle of the aim: turned left or right only for a fan, any
        /// way for a cone.
        /// </summary>
        private static Vector3 Spread(Vector3 direction, GDProjectileGameplayData gameplay)
        {
            if (gameplay.SpreadAngle <= 0.0f)
            {
                return direction;
            }
            Quaternion frame = Quaternion.LookRotation(direction);
            if (gameplay.SpreadType == GDProjectileGameplayData.ESpreadType.Fan)
            {
                return frame * Quaternion.Euler(0.0f, Random.Range(-gameplay.SpreadAngle, gameplay.SpreadAngle), 0.0f) * Vector3.forward;
            }
            Quaternion roll = Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f));
            return frame * roll * Quaternion.Euler(0.0f, Random.Range(0.0f, gameplay.SpreadAngle), 0.0f) * Vector3.forward;
        }

        /// <summary>
        /// OnHitTarget runs on each valid target inside the shape, placed at the muzzle along the
        /// shot, with the target as CurrentTarget and its centre as CurrentPosition.
        /// </summary>
        private void HitTargetsInShape(Vector3 position, Vector3 direction, ref GDContext context)
        {
            GDShape shape = m_shapeAsset.Shape;
            shape.Position = position;
            shape.Direction = direction;
            m_targets.Clear();
            GDObjectFinder.FindObjectsInShape(m_targets, shape, m_shapeAsset.ValidTargetTypes, m_shapeAsset.TargetFilter, m_self);
            for (int i = 0; i < m_targets.Count; ++i)
            {
                if (m_targets[i] != m_self)
                {
                    context.CurrentTarget = m_targets[i];
                    context.CurrentPosition = m_targets[i].CachedCentre;
                    m_shapeAsset.OnHitTarget.Execute(ref context);
                }
            }
        }

        /// <summary>
        /// The weapon's context at the event's position, facing along the normal when one is given.
        /// </summary>
        private GDContext EventContext(GDObject target, Vector3 position, Vector3 normal)
        {
            GDContext context = m_weapon.GetWeaponContext();
            if (target != null)
            {
                context.CurrentTarget = target;
            }
            context.CurrentPosition = position;
            if (normal != Vector3.zero)
            {
                context.CurrentRotation = Quaternion.LookRotation(normal);
            }
            return context;
        }

        public void OnProjectileHitTarget(GDProjectileLogic projectile, GDObject target, Vector3 position, Vector3 normal, bool isOtherOwner)
        {
            GDContext context = EventContext(target, position, normal);
            m_projectileAsset.ProjectileProperties.OnProjectileHitTarget.Execute(ref context);
        }

        /// <summary>
        /// The hit object, if the collider belongs to one, is the CurrentTarget.
        /// </summary>
        public void OnProjectileHitNonTarget(GDProjectileLogic projectile, Collider collider, Vector3 position, Vector3 normal)
        {
            GDContext context = EventContext(collider != null ? collider.GetGDObject() : null, position, normal);
            m_projectileAsset.ProjectileProperties.OnProjectileHitNonTarget.Execute(ref context);
        }

        public void OnProjectileExpired(GDProjectileLogic projectile, Vector3 position)
        {
            GDContext context = EventContext(null, position, Vector3.zero);
            m_projectileAsset.ProjectileProperties.OnProjectileExpires.Execute(ref context);
        }

        public void OnProjectileBounced(GDProjectileLogic projectile, Collider collider, Vector3 position, Vector3 normal)
        {
            GDContext context = EventContext(null, position, normal);
            m_projectileAsset.ProjectileProperties.OnProjectileBounce.Execute(ref context);
        }

        public void OnProjectileStartsReturning(GDProjectileLogic projectile, Vector3 position)
        {
            GDContext context = EventContext(null, position, Vector3.zero);
            m_projectileAsset.ProjectileProperties.OnProjectileStartsReturning.Execute(ref context);
        }

        /// <summary>
        /// The returned projectile may start the reload the empty clip waits for.
        /// </summary>
        public void OnProjectileReturned(GDProjectileLogic projectile, Vector3 position)
        {
            GDContext context = EventContext(null, position, Vector3.zero);
            m_projectileAsset.ProjectileProperties.OnProjectileReturned.Execute(ref context);
            if (m_isWaitingForReturn)
            {
                StartReload();
            }
        }
    }
}
