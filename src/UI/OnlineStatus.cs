using System;

namespace UI
{
    /// <summary>
    /// One side of the online state (the connection to the web services, or the signed-in
    /// session), telling its listeners when it changes.
    /// </summary>
    public class OnlineStatus
    {
        public enum StatusType
        {
            Offline,
            Online,
        }

        private StatusType m_status = StatusType.Offline;

        public event Action<StatusType> OnStatusChanged;

        /// <summary>
        /// The status; setting another value tells the listeners.
        /// </summary>
        public StatusType Status
        {
            get { return m_status; }
            set
            {
                if (m_status == value)
                {
                    return;
                }
                m_status = value;
                Action<StatusType> handler = OnStatusChanged;
                if (handler != null)
                {
                    handler(value);
                }
            }
        }
    }
}
