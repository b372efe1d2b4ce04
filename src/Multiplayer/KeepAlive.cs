using Engine;

namespace Multiplayer
{
    /// <summary>
    /// When a connection last sent and received on its reliable channels, for its debug text: a
    /// channel is alive while its last packet came in less than c_aliveSeconds ago.
    /// </summary>
    public class KeepAlive
    {
        public enum KeepAliveChannelType
        {
            GameReliable,
            SignalReliable,
        }

        public const double c_aliveSeconds = 5.0;

        private readonly double[] m_lastSent = { -1, -1 };
        private readonly double[] m_lastReceived = { -1, -1 };

        public void NotifySent(KeepAliveChannelType channel)
        {
            m_lastSent[(int)channel] = GameTime.LocalTime;
        }

        public void NotifyReceived(KeepAliveChannelType channel)
        {
            m_lastReceived[(int)channel] = GameTime.LocalTime;
        }

        private bool IsAlive(KeepAliveChannelType channel)
        {
            double last = m_lastReceived[(int)channel];
            return last >= 0 && GameTime.LocalTime - last < c_aliveSeconds;
        }

        /// <summary>
        /// "+" for an alive channel, "-" else, then on request the seconds since the last send
        /// ("S1.5") and receive ("R0.2"); "?" for never.
        /// </summary>
        public string OutputChannel(KeepAliveChannelType channel, bool showSendAge, bool showReceiveAge)
        {
            string text = IsAlive(channel) ? "+" : "-";
            if (showSendAge)
            {
                text += "S" + Age(m_lastSent[(int)channel]);
            }
            if (showReceiveAge)
            {
                text += "R" + Age(m_lastReceived[(int)channel]);
            }
            return text + " ";
        }

        private static string Age(double stamp)
        {
            return stamp < 0 ? "?" : (GameTime.LocalTime - stamp).ToString("0.0");
        }
    }
}
