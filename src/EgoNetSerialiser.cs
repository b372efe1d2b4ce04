/*
 * Writes a value to a stream as a tagged binary record: a four-character ASCII type tag, then the
 * payload, with numbers in BitConverter's machine byte order. Encode checks the runtime type in a
 * fixed order. It recurses for dictionary values and list items, for other enumerables (first
 * copied into a List<object>) and for enums (first converted to their underlying integer type), so
 * nested containers produce nested records. Variable-size payloads (blob, dstr, vdic, vvtr) put a
 * uint count before their contents. Unsupported types throw ArgumentException, which can happen
 * after part of an enclosing container has already been written.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Encodes messages + parameters in EgoNet format.
/// </summary>
public static class EgoNetSerialiser
{    
    /// <summary>
    /// Writes the tag bytes with no length prefix or terminator, so readers depend on every tag
    /// being exactly four ASCII characters, as all tags in Encode are.
    /// </summary>
    static void WriteFourCC(Stream stream, string s)
    {
        byte[] four_cc = Encoding.ASCII.GetBytes(s);

        stream.Write(four_cc, 0, four_cc.Length);
    }

    static void WriteBytes(Stream stream, byte[] array)
    {
        stream.Write(array, 0, array.Length);
    }

    public static void Encode(Stream stream, System.Object obj)
    {
        // A null writes nothing at all, not even a tag; dictionary entries with null values are
        // filtered out before this point.
        if (obj == null)
            return;

        // Used only by the Stream-subclass and enum checks; the other branches test obj directly.
        Type objType = obj.GetType();

        if (obj is bool)
        {
            WriteFourCC(stream, "bool");

            stream.WriteByte((bool)obj == true ? (byte)1 : (byte)0);
        }
        else if (obj is DateTime)
        {
            DateTime dt = ((DateTime)obj);
            // The 1970 epoch here has unspecified kind, so the result is seconds counted from dt's
            // own clock fields whatever its Kind; EgonetStats converts to UTC before calling. The
            // uint cast drops fractions, e.g. 1970-01-01 00:01:30.9 gives 90.
            TimeSpan ts = dt - new DateTime(1970, 1, 1);

            uint epochSeconds = (uint)ts.TotalSeconds;

            WriteFourCC(stream, "tutc");

            WriteBytes(stream, BitConverter.GetBytes(epochSeconds));
        }
        else if (obj is DateTimeOffset)
        {
            DateTimeOffset dateoff = ((DateTimeOffset)obj);
            // The DateTime epoch converts implicitly to a DateTimeOffset, and subtraction compares
            // instants, so the value's offset is taken into account; both time types share the
            // "tutc" tag.
            TimeSpan ts = dateoff - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            uint epochSeconds = (uint)ts.TotalSeconds;

            WriteFourCC(stream, "tutc");

            WriteBytes(stream, BitConverter.GetBytes(epochSeconds));
        }
        else if (obj is byte[])
        {
            WriteFourCC(stream, "blob");

            // A blob is a uint byte count followed by the raw bytes.
            WriteBytes(stream, BitConverter.GetBytes((uint)((byte[])obj).Length));
            WriteBytes(stream, (byte[])obj);
        }
        else if (objType.IsSubclassOf(typeof(Stream)) == true)
        {
            // The prefix is the stream's full Length, read before copying; the loop then copies in
            // 4 KB chunks until that many bytes are written or Read returns 0.
            long length = ((Stream)obj).Length;
            
            long count = length;
            
            WriteFourCC(stream, "blob");

            WriteBytes(stream, BitConverter.GetBytes((uint)length));

            byte[] buffer = new byte[4096];

            while (count > 0)
            {
                int read = ((Stream)obj).Read(buffer, 0, buffer.Length);

                // Ends the copy at end of data so a stream shorter than its Length cannot loop
                // forever.
                if (read <= 0)
                    break;

                stream.Write(buffer, 0, read);

                count -= read;
            }
        }
        else if (obj is byte)
        {
            WriteFourCC(stream, "ui08");

            stream.WriteByte((byte)obj);
        }
        else if (obj is UInt16)
        {
            WriteFourCC(stream, "ui16");

            WriteBytes(stream, BitConverter.GetBytes((UInt16)obj));
        }
        else if (obj is UInt32)
        {
            WriteFourCC(stream, "ui32");

            WriteBytes(stream, BitConverter.GetBytes((UInt32)obj));
        }
        else if (obj is UInt64)
        {
            WriteFourCC(stream, "ui64");

            WriteBytes(stream, BitConverter.GetBytes((UInt64)obj));
        }
        else if (obj is sbyte)
        {
            WriteFourCC(stream, "si08");

            // The byte cast keeps the two's-complement bits, e.g. -1 is written as 0xFF.
            stream.WriteByte((byte)(sbyte)obj);
        }
        else if (obj is Int16)
        {
            WriteFourCC(stream, "si16");

            WriteBytes(stream, BitConverter.GetBytes((Int16)obj));
        }
        else if (obj is Int32)
        {
            WriteFourCC(stream, "si32");

            WriteBytes(stream, BitConverter.GetBytes((Int32)obj));
        }
        else if (obj is Int64)
        {
            WriteFourCC(stream, "si64");

            WriteBytes(stream, BitConverter.GetBytes((Int64)obj));
        }
        else if (obj is float)
        {
            WriteFourCC(stream, "fp32");

            WriteBytes(stream, BitConverter.GetBytes((float)obj));
        }
        else if (obj is double)
        {
            WriteFourCC(stream, "fp64");

            WriteBytes(stream, BitConverter.GetBytes((double)obj));
        }
        else if (obj is string)
        {
            string s = (string)obj;
            // The length prefix counts UTF-8 bytes, not characters, e.g. "é" gives 2. This branch
            // must come before the IEnumerable one, because string is enumerable and would
            // otherwise be written as a vector of chars.
            byte[] utf8 = Encoding.UTF8.GetBytes(s);

            WriteFourCC(stream, "dstr");

            WriteBytes(stream, BitConverter.GetBytes((uint)utf8.Length));

            WriteBytes(stream, utf8);
        }
        else if (obj is Dictionary<string, object>)
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)obj;

            WriteFourCC(stream, "vdic");

            // Null values are skipped in both passes, so the count matches the entries written,
            // e.g. {a:1, b:null} writes count 1 and only a.
            int entries = 0;

            foreach (KeyValuePair<string, object> kv in dict)
            {
                if (kv.Value != null)
                    entries++;
            }

            WriteBytes(stream, BitConverter.GetBytes((uint)entries));

            foreach (KeyValuePair<string, object> kv in dict)
            {
                if (kv.Value != null)
                {
                    // Egonet 1.21 expects key string to be prefixed with single byte for its length
                    stream.WriteByte((byte)Encoding.UTF8.GetBytes(kv.Key).Length);

                    WriteBytes(stream, Encoding.UTF8.GetBytes(kv.Key));

                    // Each entry is written as a length byte, the key bytes and then the value's
                    // full tagged record.
                    Encode(stream, kv.Value);
                }
            }
        }
        else if (obj is List<object>)
        {
            List<object> list = (List<object>)obj;

            WriteFourCC(stream, "vvtr");

            WriteBytes(stream, BitConverter.GetBytes((uint)list.Count));

            foreach (object o in list)
            {
                // Each item is written as a complete tagged record, so items of different types
                // can share one vector.
                Encode(stream, o);
            }
        }
        else if (obj is IEnumerable)
        {
            // Any other enumerable, such as an array or set, is copied into a List<object> so the
            // vector branch above writes it.
            List<object> list = new List<object>();
            IEnumerable v = (IEnumerable)obj;

            foreach (object o in v)
            {
                list.Add(o);
            }

            Encode(stream, list);
        }
        else if (objType.IsEnum == true)
        {
            // An enum is sent as its underlying integer, e.g. an int-backed value 3 writes "si32"
            // and 3. The member name is not sent.
            Type t = Enum.GetUnderlyingType(objType);
            object num = Convert.ChangeType(obj, t);

            Encode(stream, num);
        }
        else
        {
            // Reached by types that match no branch, including objects and structs that are not
            // enumerable.
            throw new System.ArgumentException(string.Format("Cannot serialize object type: {0}", objType.FullName));
        }
    }
}
