using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A bouncing projectile that, instead of running out of lifetime or after hitting a target,
    /// is pulled back to its owner at the return speed.
    /// </summary>
    [System.Serializable]
    public class GDProjectileLogicDataBouncingBoomerang : GDProjectileLogicDataBouncing
    {
        [Tooltip("Speed (in units/s) at which the projectile is pulled back to its owner")]
        [SerializeField]
        private float m_returnSpeed = 30.0f;

        public GDProjectileLogicDataBouncingBoomerang()
        {
        }

        public override float ReturnSpeed
        {
            get { return m_returnSpeed; }
        }

        public override GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver)
        {
            return new GDProjectileLogicBouncingBoomerang(owner, gameplayData, this, eventReceiver);
        }
    }
}
