using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// How a screen effect is played: after a delay in seconds, at a speed (2 plays it in half its
    /// duration).
    /// </summary>
    [Serializable]
    public struct PostProcessScreenEffectProperties
    {
        public static readonly PostProcessScreenEffectProperties Default = new PostProcessScreenEffectProperties(0.0f, 1.0f);

        [SerializeField]
        private float m_delay;
        [SerializeField]
        private float m_playSpeed;

        public PostProcessScreenEffectProperties(float delay, float playSpeed)
        {
            m_delay = delay;
            m_playSpeed = playSpeed;
        }

        public float Delay
        {
            get { return m_delay; }
        }
        public float PlaySpeed
        {
            get { return m_playSpeed; }
        }
    }
}
