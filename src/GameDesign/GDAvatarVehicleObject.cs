using Gameplay;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A vehicle shown in a menu scene (the vehicle selection's showroom): the player's choice of
    /// vehicle, with its animations. It takes no part in play.
    /// </summary>
    public class GDAvatarVehicleObject : GDObject
    {
        private GDAvatarAnimations m_animations;

        public VehicleChoice VehicleChoice { get; set; }

        public GDAvatarAnimations Animations { get { return m_animations; } }

        /// <summary>
        /// The avatar animates through its animator (one is added when the object has none).
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Animator animator = GetComponent<Animator>();
            if (animator == null)
            {
                animator = gameObject.AddComponent<Animator>();
            }
            m_animations = new GDAvatarAnimations(animator);
        }
    }
}
