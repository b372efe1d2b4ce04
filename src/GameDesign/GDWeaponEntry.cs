using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// One weapon slot of a carrier (a vehicle, a deployable, a game mode's custom weapon): the
    /// design weapon, and the art its carrier draws it with (how its projectiles fly and look, how
    /// its laser beam looks). <see cref="GDObject.AddWeapon"/> makes the runtime weapon from it.
    /// </summary>
    [Serializable]
    public class GDWeaponEntry
    {
        [SerializeField]
        private GDWeapon m_weapon = null;

        /// <summary>
        /// Read by a projectile weapon; without it, its shots are rays of the default ballistic flight
        /// and are not drawn.
        /// </summary>
        [SerializeField]
        private GDProjectileData m_projectileData = null;

        [SerializeField]
        private GDLaserRenderData m_laserRenderData = new GDLaserRenderData();

        public GDWeapon Weapon { get { return m_weapon; } }
        public GDProjectileData ProjectileData { get { return m_projectileData; } }
        public GDLaserRenderData LaserRenderData { get { return m_laserRenderData; } }
    }
}
