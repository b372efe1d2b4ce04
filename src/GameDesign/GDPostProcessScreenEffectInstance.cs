using Engine;
using Game;

namespace GameDesign
{
    /// <summary>
    /// A screen effect an object plays: it shows from the end of its delay for its duration divided
    /// by its play speed (until stopped when it has no duration).
    /// </summary>
    public class GDPostProcessScreenEffectInstance
    {
        private readonly PostProcessScreenEffect m_effect;
        private readonly double m_startTime;
        private readonly float m_playSpeed;

        public GDPostProcessScreenEffectInstance(PostProcessScreenEffect effect, float delay, float playSpeed)
        {
            m_effect = effect;
            m_startTime = GameTime.Time + delay;
            m_playSpeed = playSpeed;
        }

        public PostProcessScreenEffect Effect
        {
            get { return m_effect; }
        }

        /// <summary>
        /// True once the delay is over, until the effect has run its course.
        /// </summary>
        public bool IsShowing
        {
            get { return GameTime.Time >= m_startTime && !HasEnded; }
        }

        /// <summary>
        /// True once the effect has run for its duration at its play speed; an effect with no
        /// duration, or played at speed 0, never ends by itself.
        /// </summary>
        public bool HasEnded
        {
            get { return m_effect.Duration > 0.0f && m_playSpeed > 0.0f && GameTime.Time >= m_startTime + m_effect.Duration / m_playSpeed; }
        }
    }
}
