using System.Collections.Generic;
using UnityEngine.Networking;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The network-shared data of a persona. A write by the owner packs every held value, with the
    /// owner's network id, into <see cref="NetworkDataBlob"/>, the message sent to the host; the
    /// receiving side gives a received message to <see cref="Receive"/>. The network is the origin:
    /// a read succeeds once data has been received. It also keeps the network signals, so a signal
    /// write packs the values of that signal at once.
    /// </summary>
    public class DONetworked : DataObject
    {
        /// <summary>
        /// The network-shared values of one persona, as sent over the network.
        /// </summary>
        public class NetworkDataMessage : MessageBase
        {
            public uint NetId;
            public Dictionary<string, string> Values = new Dictionary<string, string>();

            /// <summary>
            /// The net id, the count, then each key and value.
            /// </summary>
            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(NetId);
                writer.Write(Values.Count);
                foreach (KeyValuePair<string, string> pair in Values)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value);
                }
            }

            public override void Deserialize(NetworkReader reader)
            {
                NetId = reader.ReadUInt32();
                int count = reader.ReadInt32();
                Values = new Dictionary<string, string>(count);
                for (int i = 0; i < count; ++i)
                {
                    string key = reader.ReadString();
                    Values[key] = reader.ReadString();
                }
            }
        }

        private readonly NetworkDataMessage m_blob = new NetworkDataMessage();
        private bool m_received;

        public DONetworked(DataAccessManager manager)
            : base(manager, DataAccessPropertyFlags.NetworkShared | DataAccessPropertyFlags.NetworkSignal_VehicleSelection, true, true)
        {
        }

        /// <summary>
        /// The message made by the last write.
        /// </summary>
        public NetworkDataMessage NetworkDataBlob { get { return m_blob; } }

        /// <summary>
        /// Takes the values of a message from the owner's machine: they are held, given to the
        /// objects, then ReadFinish is raised.
        /// </summary>
        public void Receive(NetworkDataMessage message)
        {
            foreach (KeyValuePair<string, string> pair in message.Values)
            {
                Values[pair.Key] = pair.Value;
            }
            m_received = true;
            ApplyTo(Manager.DataAccessList, Flags);
            ReadFromOrigin();
        }

        public override void Initialise()
        {
            base.Initialise();
            m_received = false;
        }

        protected override bool LoadFromOrigin(Dictionary<string, string> values)
        {
            return m_received;
        }

        protected override bool SaveToOrigin(Dictionary<string, string> values)
        {
            m_blob.NetId = Manager.NetId;
            m_blob.Values = new Dictionary<string, string>(values);
            return true;
        }
    }
}
