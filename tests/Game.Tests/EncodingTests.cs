using System;
using System.Collections.Generic;
using System.IO;
using OnlineServices.Utility;
using Xunit;

namespace Game.Tests
{
    public class EncodingTests
    {
        private enum Small : byte { A = 7 }

        private static byte[] Encode(object value)
        {
            MemoryStream stream = new MemoryStream();
            EgoNetSerialiser.Encode(stream, value);
            return stream.ToArray();
        }

        private static byte[] Bytes(string tag, params byte[] payload)
        {
            List<byte> all = new List<byte>(System.Text.Encoding.ASCII.GetBytes(tag));
            all.AddRange(payload);
            return all.ToArray();
        }

        [Fact]
        public void EncodesAMessageAsTagsAndLittleEndianPayloads()
        {
            Dictionary<string, object> message = new Dictionary<string, object>
            {
                { "Name", "ab" },
                { "Skipped", null },
                { "Ids", new[] { 1, 2 } },
            };

            byte[] expected = Concat(
                Bytes("vdic", 2, 0, 0, 0),
                new byte[] { 4 }, System.Text.Encoding.ASCII.GetBytes("Name"), Bytes("dstr", 2, 0, 0, 0, (byte)'a', (byte)'b'),
                new byte[] { 3 }, System.Text.Encoding.ASCII.GetBytes("Ids"), Bytes("vvtr", 2, 0, 0, 0), Bytes("si32", 1, 0, 0, 0), Bytes("si32", 2, 0, 0, 0));
            Assert.Equal(expected, Encode(message));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] part in parts)
            {
                all.AddRange(part);
            }
            return all.ToArray();
        }

        [Fact]
        public void EachScalarTypeHasItsTag()
        {
            Assert.Equal(Bytes("bool", 1), Encode(true));
            Assert.Equal(Bytes("ui08", 0xFE), Encode((byte)0xFE));
            Assert.Equal(Bytes("ui16", 0x34, 0x12), Encode((ushort)0x1234));
            Assert.Equal(Bytes("ui32", 1, 0, 0, 0x80), Encode(0x80000001u));
            Assert.Equal(Bytes("ui64", 2, 0, 0, 0, 0, 0, 0, 0), Encode(2UL));
            Assert.Equal(Bytes("si08", 0xFF), Encode((sbyte)-1));
            Assert.Equal(Bytes("si16", 0xFE, 0xFF), Encode((short)-2));
            Assert.Equal(Bytes("si64", 0xFD, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF), Encode(-3L));
            Assert.Equal(Bytes("fp32", 0, 0, 0x80, 0x3F), Encode(1.0f));
            Assert.Equal(Bytes("fp64", 0, 0, 0, 0, 0, 0, 0xF0, 0x3F), Encode(1.0));
            Assert.Equal(Bytes("tutc", 60, 0, 0, 0), Encode(new DateTime(1970, 1, 1, 0, 1, 0)));
            Assert.Equal(Bytes("tutc", 60, 0, 0, 0), Encode(new DateTimeOffset(1970, 1, 1, 0, 1, 0, TimeSpan.Zero)));
            Assert.Equal(Bytes("blob", 2, 0, 0, 0, 9, 8), Encode(new byte[] { 9, 8 }));
            Assert.Equal(Bytes("blob", 3, 0, 0, 0, 5, 6, 7), Encode(new MemoryStream(new byte[] { 5, 6, 7 })));
            Assert.Equal(Bytes("ui08", 7), Encode(Small.A));
            Assert.Empty(Encode(null));
        }

        [Fact]
        public void UnsupportedTypesAreRefused()
        {
            Assert.Throws<ArgumentException>(() => Encode(new object()));
            Assert.Throws<ArgumentException>(() => Encode('c'));
        }

        [Fact]
        public void SdbmHashFollowsItsInputAndStartsAgainOnReset()
        {
            SDBMHash hash = new SDBMHash();
            hash.Append(new byte[] { 1, 1 });
            Assert.Equal(65600, hash.Hash());

            hash.Reset();
            hash.Append("GDWeapon");
            hash.Append(3);
            hash.Append(0.5f);
            hash.Append(true);
            int first = hash.Hash();

            SDBMHash same = new SDBMHash();
            same.Append("GDWeapon");
            same.Append(3);
            same.Append(0.5f);
            same.Append(true);
            Assert.Equal(first, same.Hash());

            SDBMHash other = new SDBMHash();
            other.Append("GDWeapon");
            other.Append(4u);
            other.Append(0.5f);
            other.Append(true);
            Assert.NotEqual(first, other.Hash());
        }

        [Fact]
        public void LobbyIdsAreUniqueTwentyDigitsAndKeepTheirSessionUri()
        {
            HashSet<ulong> ids = new HashSet<ulong>();
            for (int i = 0; i < 200; i++)
            {
                ulong id = XB1MultiplayerSessionLookup.GetUniqueLobbyID();
                Assert.Equal(20, id.ToString().Length);
                Assert.True(ids.Add(id));
            }

            ulong lobby = XB1MultiplayerSessionLookup.GetUniqueLobbyID();
            Assert.Null(XB1MultiplayerSessionLookup.GetSessionURI(lobby));
            XB1MultiplayerSessionLookup.RegisterSessionURI(lobby, "session://a");
            XB1MultiplayerSessionLookup.RegisterSessionURI(lobby, "session://b");
            Assert.Equal("session://b", XB1MultiplayerSessionLookup.GetSessionURI(lobby));
            Assert.Null(XB1MultiplayerSessionLookup.GetSessionURI(1UL));
        }
    }
}
