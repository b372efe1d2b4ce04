using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// What one render of a projectile pool draws this frame: a pose per live projectile, placed
    /// at it, turned along its velocity and sized by its radius. It keeps the records; nothing
    /// here draws.
    /// </summary>
    public class GDProjectileRenderPool
    {
        private readonly GDProjectileRenderData m_data;
        private readonly Matrix4x4[] m_matrices;
        private int m_count;

        public GDProjectileRenderPool(GDProjectileRenderData data, int count)
        {
            m_data = data;
            m_matrices = new Matrix4x4[count];
        }

        /// <summary>
        /// The poses of the live projectiles; the first <see cref="Count"/> are in use.
        /// </summary>
        public Matrix4x4[] Matrices { get { return m_matrices; } }
        public int Count { get { return m_count; } }

        /// <summary>
        /// Takes the poses of the pool's projectiles in use (the dead ones were released before).
        /// </summary>
        public void Update(GDProjectilePool pool)
        {
            m_count = 0;
            foreach (GDProjectile projectile in pool)
            {
                if (m_count == m_matrices.Length)
                {
                    break;
                }
                GDProjectileLogic logic = projectile.Logic;
                Vector3 velocity = logic.Velocity;
                Quaternion rotation = velocity.sqrMagnitude > 0.0f ? Quaternion.LookRotation(velocity) : Quaternion.identity;
                m_matrices[m_count] = Matrix4x4.TRS(logic.Position, rotation, Vector3.one * (logic.Radius * m_data.Scale));
                ++m_count;
            }
        }

        /// <summary>
        /// Drops the records: nothing is drawn any more.
        /// </summary>
        public void OnDestroy()
        {
            m_count = 0;
        }
    }
}
