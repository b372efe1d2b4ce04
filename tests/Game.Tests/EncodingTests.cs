/*
 * Checks the bytes EgoNetSerialiser writes, each value a four-letter ASCII tag then its payload,
 * and its handling of offset dates and unsupported types; then checks SDBMHash and the lobby ids
 * and session URIs of XB1MultiplayerSessionLookup.
 */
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

            // Traced: vdic with count 2 little-endian, as the null entry is left out; each key as
            // a length byte then ASCII; Name as dstr, length 2, then a and b; Ids as vvtr, count
            // 2, then each int as si32 and four bytes. Keys are expected in insertion order.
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
        public void ADateWithAnOffsetIsSentAsUtcSecondsWhateverTheLocalZone()
        {
            // ClearCachedData makes TimeZoneInfo.Local pick up the new TZ; 02:00 at +01:00 is
            // 01:00 UTC, 3600 s after the Unix epoch, while a +09:00 local zone would move any
            // local-time result away from that.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.Equal(Bytes("tutc", BitConverter.GetBytes(3600u)), Encode(new DateTimeOffset(1970, 1, 1, 2, 0, 0, TimeSpan.FromHours(1))));
            }
            finally
            {
                // Restored in finally, with the cache cleared again, so a failing assert does not
                // leave later tests in Tokyo time.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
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
            // SDBM starts at 0 and does h = c + (h << 6) + (h << 16) - h per byte: after the first
            // 1, h is 1; the second gives 1 + 64 + 65536 - 1 = 65600.
            Assert.Equal(65600, hash.Hash());
            hash.Reset();
            hash.Append("GDWeapon");
            hash.Append(3);
            int first = hash.Hash();
            SDBMHash other = new SDBMHash();
            other.Append("GDWeapon");
            other.Append(4u);
            Assert.NotEqual(first, other.Hash());
        }

        [Fact]
        public void LobbyIdsAreUniqueTwentyDigitsAndKeepTheirSessionUri()
        {
            HashSet<ulong> ids = new HashSet<ulong>();
            for (int i = 0; i < 50; i++)
            {
                ulong id = XB1MultiplayerSessionLookup.GetUniqueLobbyID();
                Assert.Equal(20, id.ToString().Length);
                Assert.True(ids.Add(id));
            }
            ulong lobby = XB1MultiplayerSessionLookup.GetUniqueLobbyID();
            XB1MultiplayerSessionLookup.RegisterSessionURI(lobby, "session://a");
            XB1MultiplayerSessionLookup.RegisterSessionURI(lobby, "session://b");
            Assert.Equal("session://b", XB1MultiplayerSessionLookup.GetSessionURI(lobby));
            // Id 1 has one digit, so it can never be a generated lobby id, and its lookup gives
            // null.
            Assert.Null(XB1MultiplayerSessionLookup.GetSessionURI(1UL));
        }
    }
}
