namespace Multiplayer
{
    /// <summary>
    /// What the transport does to a packet's bytes, in place: every byte is XORed with a mask that
    /// follows its position. The same operation on the received bytes gives the sent ones back.
    /// </summary>
    public static class TransportTransform
    {
        private const byte c_seed = 0xA5;
        private const byte c_step = 0x3D;

        public static void TransformForSend(byte[] bytes, int numBytes)
        {
            Apply(bytes, numBytes);
        }

        public static void TransformForReceive(byte[] bytes, int numBytes)
        {
            Apply(bytes, numBytes);
        }

        private static void Apply(byte[] bytes, int numBytes)
        {
            byte mask = c_seed;
            for (int i = 0; i < numBytes; i++)
            {
                bytes[i] ^= mask;
                mask = (byte)(mask + c_step);
            }
        }
    }
}
