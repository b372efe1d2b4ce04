using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A ballistic projectile that, once it meets the ground, runs along it: up slopes (as fast
    /// upwards as the limit allows) and down them, falling under gravity off ledges unless it
    /// ignores gravity above drops and keeps its height.
    /// </summary>
    [System.Serializable]
    public class GDProjectileLogicDataGrounded : GDProjectileLogicDataBallistic
    {
        [Tooltip("Whether the projectile keeps its height, instead of falling, when the ground drops away under it")]
        [SerializeField]
        private bool m_ignoreGravityAboveDrops;

        [Tooltip("Whether the upwards speed of the projectile is limited. Slopes it cannot climb fast enough stop it.")]
        [SerializeField]
        private bool m_limitUpwardsSpeed;

        [Tooltip("The highest upwards speed, in units/s, when it is limited")]
        [SerializeField]
        private float m_upwardsSpeedLimit = 5.0f;

        public GDProjectileLogicDataGrounded()
        {
        }

        public override bool IgnoreGravityAboveDrops
        {
            get { return m_ignoreGravityAboveDrops; }
        }

        public override bool LimitUpwardsSpeed
        {
            get { return m_limitUpwardsSpeed; }
        }

        public override float UpwardsSpeedLimit
        {
            get { return m_upwardsSpeedLimit; }
        }

        public override GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver)
        {
            return new GDProjectileLogicGrounded(owner, gameplayData, this, eventReceiver);
        }
    }
}
