namespace Player
{
    /// <summary>
    /// The id of a player's platform account (a Steam id, or a debug name).
    /// </summary>
    public class PlatformID
    {
        private readonly string m_value;

        public PlatformID(string value)
        {
            m_value = value;
        }

        public string Value { get { return m_value; } }

        public override string ToString()
        {
            return m_value;
        }
    }
}
