/*
 * Switches a set of colliders on Play and back on Stop, in the direction chosen by m_actionOnPlay,
 * and restores each collider's Awake-time state in ResetFX. m_isEnabled tracks whether the effect
 * is in its played state, not whether the colliders are on.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDColliderFX : GDFX
    {
        protected enum EActionOnPlay
        {
            EnableCollider,
            DisableCollider
        }
        [SerializeField]
        protected EActionOnPlay m_actionOnPlay;
        [SerializeField]
        private GDColliderArray m_colliders = new GDColliderArray(1);

        protected bool[] m_isEnabledByDefault;
        protected bool m_isEnabled;

        public override bool IsPlaying
        {
            get { return m_isEnabled; }
        }

        public override void Play()
        {
            base.Play();

            if (!m_isEnabled)
            {
                var colliderCount = m_colliders.Length;
                for (int i = 0; i < colliderCount; ++i)
                {
                    // Every collider gets the same value, so with DisableCollider, Play turns them
                    // all off; further Play calls do nothing until Stop.
                    m_colliders[i].enabled = m_actionOnPlay == EActionOnPlay.EnableCollider;
                }

                m_isEnabled = true;
            }
        }
        public override void Stop()
        {
            base.Stop();

            if (m_isEnabled)
            {
                var colliderCount = m_colliders.Length;
                for (int i = 0; i < colliderCount; ++i)
                {
                    // Stop sets the opposite of Play rather than the saved defaults; only ResetFX
                    // restores each collider's own default.
                    m_colliders[i].enabled = m_actionOnPlay != EActionOnPlay.EnableCollider;
                }

                m_isEnabled = false;
            }
        }

        public override void Awake()
        {
            m_isEnabled = false;

            var colliderCount = m_colliders.Length;
            m_isEnabledByDefault = new bool[colliderCount];
            for (int i = 0; i < colliderCount; ++i)
            {
                // Snapshot of each collider's enabled flag, indexed like m_colliders; ResetFX
                // assumes the array keeps the same length.
                m_isEnabledByDefault[i] = m_colliders[i].enabled;
            }

            base.Awake();
        }
        public override void ResetFX()
        {
            var colliderCount = m_colliders.Length;
            for (int i = 0; i < colliderCount; ++i)
            {
                m_colliders[i].enabled = m_isEnabledByDefault[i];
            }
            // Cleared before base.ResetFX runs Stop, so that Stop finds nothing to undo and the
            // restored defaults stay.
            m_isEnabled = false;

            base.ResetFX();
        }
    }
}
