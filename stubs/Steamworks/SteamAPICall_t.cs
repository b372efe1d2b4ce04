// Stand-in for the Steam client API: SteamAPICall_t, the handle of an asynchronous call.
namespace Steamworks
{
    /// <summary>
    /// ToString is not overridden in this stub, so it gives the type name; Steamworks.NET's gives
    /// the handle number.
    /// </summary>
    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public override bool Equals(object other)
        {
            return other is SteamAPICall_t && this == (SteamAPICall_t)other;
        }

        public override int GetHashCode()
        {
            return m_SteamAPICall.GetHashCode();
        }

        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b)
        {
            return a.m_SteamAPICall == b.m_SteamAPICall;
        }

        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b)
        {
            return a.m_SteamAPICall != b.m_SteamAPICall;
        }
    }
}
