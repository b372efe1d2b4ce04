using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// One way a projectile is drawn (an element of <see cref="GDProjectileData.ProjectileRenders"/>).
    /// </summary>
    [System.Serializable]
    public class GDProjectileRenderData
    {
        /// <summary>
        /// The drawn size, in projectile radii.
        /// </summary>
        [SerializeField]
        private float m_scale = 1.0f;

        public float Scale { get { return m_scale; } }

        /// <summary>
        /// The render pool for a pool of count projectiles. The records need neither the pool's
        /// root object nor the render's index, which the caller gives for renders that build objects.
        /// </summary>
        public GDProjectileRenderPool CreateProjectileRenderPool(GameObject root, int count, int index)
        {
            return new GDProjectileRenderPool(this, count);
        }
    }
}
