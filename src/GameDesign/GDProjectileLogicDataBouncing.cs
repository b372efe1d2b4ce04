using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A projectile that the physics moves and bounces: a copy of the physics prefab (a rigidbody
    /// and a collider of unit size) is made for each pooled projectile.
    /// </summary>
    [System.Serializable]
    public class GDProjectileLogicDataBouncing : GDProjectileLogicDataBase
    {
        [SerializeField]
        private GameObject m_physicsPrefab;

        /// <summary>
        /// Contacts met slower than this along their normal (glancing or resting) do not count as
        /// bounces.
        /// </summary>
        [SerializeField]
        private float m_minimumBounceSpeed = 1.0f;

        public GDProjectileLogicDataBouncing()
        {
        }

        public GameObject PhysicsPrefab { get { return m_physicsPrefab; } }
        public float MinimumBounceSpeed { get { return m_minimumBounceSpeed; } }

        public override GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver)
        {
            return new GDProjectileLogicBouncing(owner, gameplayData, this, eventReceiver);
        }
    }
}
