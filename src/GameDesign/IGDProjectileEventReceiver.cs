using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Told what happens to the projectiles of a pool (the weapon that fires them runs the
    /// gameplay data's actions and FX for each event).
    /// </summary>
    public interface IGDProjectileEventReceiver
    {
        /// <summary>
        /// The projectile hit an object that passes the gameplay data's target filter.
        /// isOtherOwner is true when the collider hit belongs to another object than the one found.
        /// </summary>
        void OnProjectileHitTarget(GDProjectileLogic projectile, GDObject target, Vector3 position, Vector3 normal, bool isOtherOwner);

        /// <summary>
        /// The projectile hit a collider that is not a target (the ground, a wall, a filtered-out object).
        /// </summary>
        void OnProjectileHitNonTarget(GDProjectileLogic projectile, Collider collider, Vector3 position, Vector3 normal);

        /// <summary>
        /// The projectile ran out of lifetime, range or bounces at that position.
        /// </summary>
        void OnProjectileExpired(GDProjectileLogic projectile, Vector3 position);

        void OnProjectileBounced(GDProjectileLogic projectile, Collider collider, Vector3 position, Vector3 normal);

        /// <summary>
        /// A boomerang projectile starts being pulled back to its owner.
        /// </summary>
        void OnProjectileStartsReturning(GDProjectileLogic projectile, Vector3 position);

        /// <summary>
        /// A boomerang projectile is back at its owner.
        /// </summary>
        void OnProjectileReturned(GDProjectileLogic projectile, Vector3 position);
    }
}
