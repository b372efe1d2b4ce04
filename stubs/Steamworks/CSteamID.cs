// Stand-in for the Steam client API: CSteamID, the 64-bit id of a Steam account.
namespace Steamworks
{
    public struct CSteamID
    {
        public static readonly CSteamID Nil = new CSteamID(0);

        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        /// <summary>
        /// False for Nil.
        /// </summary>
        public bool IsValid()
        {
            // Any nonzero id counts as valid in this stub, whereas Steamworks.NET's IsValid also
            // rejects bad account types, universes and instances.
            return m_SteamID != 0;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }

        public override bool Equals(object other)
        {
            return other is CSteamID && this == (CSteamID)other;
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public static bool operator ==(CSteamID a, CSteamID b)
        {
            return a.m_SteamID == b.m_SteamID;
        }

        public static bool operator !=(CSteamID a, CSteamID b)
        {
            return a.m_SteamID != b.m_SteamID;
        }
    }
}
