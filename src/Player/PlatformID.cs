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

        /// <summary>
        /// The id as a number (a Steam id); 0 when it is not one (a debug name).
        /// </summary>
        public ulong ToULong()
        {
            ulong value;
            return ulong.TryParse(m_value, out value) ? value : 0;
        }

        public override string ToString()
        {
            return m_value;
        }
    }
}
