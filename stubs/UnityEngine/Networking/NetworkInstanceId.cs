// Stand-in for the Unity engine: NetworkInstanceId, the id of a networked object.
namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        /// <summary>
        /// Unlike Unity, this stub has no IsEmpty or Zero member, so it never treats a value of 0
        /// as an empty id.
        /// </summary>
        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);

        private readonly uint m_value;

        public NetworkInstanceId(uint value)
        {
            m_value = value;
        }

        public uint Value
        {
            get { return m_value; }
        }

        public override string ToString()
        {
            return m_value.ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkInstanceId && this == (NetworkInstanceId)obj;
        }

        public override int GetHashCode()
        {
            return m_value.GetHashCode();
        }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b)
        {
            return a.m_value == b.m_value;
        }

        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b)
        {
            return a.m_value != b.m_value;
        }
    }
}
