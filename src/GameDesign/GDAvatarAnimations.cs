using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The animations of a vehicle shown in a menu scene: its idle loop, played while the player
    /// has locked the vehicle in, through the avatar's animator.
    /// </summary>
    public class GDAvatarAnimations
    {
        private static readonly int s_idleHash = Animator.StringToHash("Idle");

        private readonly Animator m_animator;

        public GDAvatarAnimations(Animator animator)
        {
            m_animator = animator;
        }

        public void PlayIdleAnim()
        {
            m_animator.SetBool(s_idleHash, true);
        }

        public void StopIdleAnim()
        {
            m_animator.SetBool(s_idleHash, false);
        }
    }
}
