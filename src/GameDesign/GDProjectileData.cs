using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The art setup of a projectile: how it flies (its logic data, with the radius art gives it)
    /// and how it is drawn (one render pool per entry of ProjectileRenders).
    /// </summary>
    public class GDProjectileData : ScriptableObject
    {
        [SerializeField]
        private GDProjectileLogicData m_logicData = new GDProjectileLogicData();

        [SerializeField]
        private GDProjectileRenderData[] m_projectileRenders = new GDProjectileRenderData[0];

        public GDProjectileLogicData LogicData { get { return m_logicData; } }
        public GDProjectileRenderData[] ProjectileRenders { get { return m_projectileRenders; } }
    }
}
