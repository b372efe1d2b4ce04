// Stand-in for the Unity engine: HostTopology, the connection config of a host and how many it takes.
namespace UnityEngine.Networking
{
    public class HostTopology
    {
        private readonly ConnectionConfig m_defaultConfig;
        private readonly int m_maxDefaultConnections;

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            m_defaultConfig = defaultConfig;
            m_maxDefaultConnections = maxDefaultConnections;
        }

        public ConnectionConfig DefaultConfig { get { return m_defaultConfig; } }

        public int MaxDefaultConnections { get { return m_maxDefaultConnections; } }
    }
}
