// Stand-in for the Steam client API: AppId_t.
namespace Steamworks
{
    /// <summary>
    /// Unlike Steamworks.NET's AppId_t, this stub defines no == or != operators.
    /// </summary>
    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }
    }
}
