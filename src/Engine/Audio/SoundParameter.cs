namespace Engine.Audio
{
    /// <summary>
    /// A global parameter of the sounds (a countdown's seconds left): the value last set.
    /// </summary>
    public class SoundParameter
    {
        private float m_value;

        public float Value { get { return m_value; } }

        public void Set(float value)
        {
            m_value = value;
        }
    }
}
