namespace Engine
{
    /// <summary>
    /// Plays output effects on a persona's devices (pad rumble). It starts inactive: effects play
    /// only once it is made active.
    /// </summary>
    public abstract class InputEffectPlayer
    {
        private bool m_active;

        public bool IsActive()
        {
            return m_active;
        }

        /// <summary>
        /// Making it inactive stops what it plays.
        /// </summary>
        public void SetActive(bool active)
        {
            m_active = active;
            if (!active)
            {
                StopAll();
            }
        }

        /// <summary>
        /// Stops the effects playing; the base plays none.
        /// </summary>
        public virtual void StopAll()
        {
        }
    }
}
