// Stand-in for the game's web server: the EgoNet analytics service (login with the platform ticket,
// data events), whose request bodies are in the EgoNet binary encoding the game writes
// (EgoNetSerialiser): a four-character tag, then the little-endian payload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OnlineServer
{
    /// <summary>
    /// Logs in a named player who sends a platform ticket, and keeps the data events received.
    /// </summary>
    public sealed class Egonet
    {
        private readonly object m_lock = new object();

        /// <summary>
        /// The names logged in, and each event's fields as decoded (tutc gives a UTC DateTime).
        /// </summary>
        public readonly List<string> LoggedIn = new List<string>();

        public readonly List<Dictionary<string, object>> Events = new List<Dictionary<string, object>>();

        internal Reply Call(string method, byte[] body)
        {
            Dictionary<string, object> args = Decode(body) as Dictionary<string, object>;
            if (args == null)
            {
                return new Reply(400, "EgoNet call without arguments");
            }
            switch (method)
            {
                case "LoginService.Login":
                    byte[] ticket = Field(args, "SteamTicket") as byte[];
                    string name = Field(args, "Name") as string;
                    if (ticket == null || ticket.Length == 0 || string.IsNullOrEmpty(name))
                    {
                        return new Reply(401, "Login refused: no platform ticket");
                    }
                    lock (m_lock)
                    {
                        LoggedIn.Add(name);
                    }
                    return new Reply(200, "");
                case "Analytics.DataEvent":
                    if (!(Field(args, "Name") is string) || !(Field(args, "EventType") is string))
                    {
                        return new Reply(400, "Data event without Name or EventType");
                    }
                    lock (m_lock)
                    {
                        Events.Add(args);
                    }
                    return new Reply(200, "");
            }
            return WebServer.NotFound("Egonet", method);
        }

        private static object Field(Dictionary<string, object> args, string name)
        {
            object value;
            return args.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The one value the body holds; InvalidDataException for a body that is not that encoding.
        /// </summary>
        private static object Decode(byte[] body)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8))
                {
                    object value = Read(reader);
                    if (reader.BaseStream.Position != body.Length)
                    {
                        throw new InvalidDataException("bytes after the value");
                    }
                    return value;
                }
            }
            catch (EndOfStreamException)
            {
                throw new InvalidDataException("the body ends inside a value");
            }
        }

        private static object Read(BinaryReader reader)
        {
            string tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
            switch (tag)
            {
                case "bool": return reader.ReadByte() != 0;
                case "tutc": return DateTimeOffset.FromUnixTimeSeconds(reader.ReadUInt32()).UtcDateTime;
                case "blob": return Bytes(reader, reader.ReadUInt32());
                case "ui08": return reader.ReadByte();
                case "ui16": return reader.ReadUInt16();
                case "ui32": return reader.ReadUInt32();
                case "ui64": return reader.ReadUInt64();
                case "si08": return reader.ReadSByte();
                case "si16": return reader.ReadInt16();
                case "si32": return reader.ReadInt32();
                case "si64": return reader.ReadInt64();
                case "fp32": return reader.ReadSingle();
                case "fp64": return reader.ReadDouble();
                case "dstr": return Encoding.UTF8.GetString(Bytes(reader, reader.ReadUInt32()));
                case "vdic":
                    uint entries = reader.ReadUInt32();
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    for (uint i = 0; i < entries; i++)
                    {
                        string key = Encoding.UTF8.GetString(Bytes(reader, reader.ReadByte()));
                        dictionary[key] = Read(reader);
                    }
                    return dictionary;
                case "vvtr":
                    uint count = reader.ReadUInt32();
                    List<object> list = new List<object>();
                    for (uint i = 0; i < count; i++)
                    {
                        list.Add(Read(reader));
                    }
                    return list;
            }
            throw new InvalidDataException("unknown tag '" + tag + "'");
        }

        private static byte[] Bytes(BinaryReader reader, uint length)
        {
            if (length > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new EndOfStreamException();
            }
            return reader.ReadBytes((int)length);
        }
    }
}
