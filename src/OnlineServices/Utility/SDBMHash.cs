/*
 * Incremental hash over bytes. Each Append overload turns its value into bytes, using BitConverter
 * for numbers and bools and UTF-8 for strings, and folds them into a running 32-bit state, so the
 * result depends on the order of appends. Reset sets the state back to zero, and Hash reads it
 * without changing it.
 */
using System;
using Game;
using System.Text;
using UnityEngine;
using OnlineServices;
using OnlineServices.Contracts;



namespace OnlineServices.Utility
{      
    public class SDBMHash
    {
        private uint m_value = 0;

        public SDBMHash()
        {
            this.Reset();
        }

        public void Reset()
        {
            m_value = 0;
        }

        public void Append(bool value)
        {
            // A bool contributes a single byte, 1 or 0.
            Append(BitConverter.GetBytes(value));
        }

        public void Append(int value)
        {
            // BitConverter uses the machine's byte order, so hashes over numbers match only
            // between machines of the same endianness.
            Append(BitConverter.GetBytes(value));
        }

        public void Append(uint value)
        {
            Append(BitConverter.GetBytes(value));
        }

        public void Append(string value)
        {
            Append(Encoding.UTF8.GetBytes(value));
        }

        public void Append(float value)
        {
            Append(BitConverter.GetBytes(value));
        }

        public void Append(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                // The shifts make value*65599 + byte, since 64 + 65536 - 1 = 65599, wrapping mod
                // 2^32. Example: from 0, byte 1 gives 1, then byte 2 gives 65599 + 2 = 65601.
                m_value = (uint)data[i] + (m_value << 6) + (m_value << 16) - m_value;
            }
        }

        public int Hash()
        {
            // The cast keeps the bits, so states at or above 2^31 come back negative.
            return (int)m_value;
        }
    }
}
