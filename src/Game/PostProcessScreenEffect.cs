using UnityEngine;

namespace Game
{
    /// <summary>
    /// A full-screen effect (a flash, a blur) that a game-design object plays on its player's
    /// screen, for its duration at play speed 1.
    /// </summary>
    public class PostProcessScreenEffect : ScriptableObject
    {
        /// <summary>
        /// Seconds the effect lasts at play speed 1; 0 or less lasts until stopped.
        /// </summary>
        [SerializeField]
        private float m_duration = 1.0f;

        public float Duration
        {
            get { return m_duration; }
        }
    }
}
