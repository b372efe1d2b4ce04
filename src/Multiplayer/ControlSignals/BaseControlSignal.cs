using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Multiplayer.ControlSignals
{
    /// <summary>
    /// A control message between the members of a group (sent on the platform's control channel).
    /// A packet holds the signal's type name, then what the signal serialises; the receiver makes a
    /// signal of that type with its parameterless constructor and lets it act.
    /// </summary>
    public abstract class BaseControlSignal
    {
        public virtual void Serialise(NetworkWriter writer)
        {
        }

        public virtual void Deserialise(NetworkReader reader)
        {
        }

        public virtual void OnReceived(NetworkConnection networkConnection, IMultiplayerGroupInfo groupOwner)
        {
        }

        public byte[] ToPacket()
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write(GetType().FullName);
            Serialise(writer);
            return writer.ToArray();
        }

        /// <summary>
        /// The signal a packet holds; null (logged) when it names no signal type of the game.
        /// </summary>
        public static BaseControlSignal FromPacket(byte[] packet)
        {
            try
            {
                NetworkReader reader = new NetworkReader(packet);
                Type type = typeof(BaseControlSignal).Assembly.GetType(reader.ReadString() ?? string.Empty);
                if (type == null || type.IsAbstract || !typeof(BaseControlSignal).IsAssignableFrom(type))
                {
                    Debug.LogWarning("[MP] A control signal of an unknown type was dropped.");
                    return null;
                }
                BaseControlSignal signal = (BaseControlSignal)Activator.CreateInstance(type);
                signal.Deserialise(reader);
                return signal;
            }
            catch (System.IO.EndOfStreamException)
            {
                Debug.LogWarning("[MP] A truncated control signal was dropped.");
                return null;
            }
        }
    }
}
