using System.Text;

namespace Engine
{
    /// <summary>
    /// Name hashes used as keys for nodes, pages and states. The hash is fixed: the same name gives
    /// the same value in every run (string.GetHashCode does not).
    /// </summary>
    public static class HashUtils
    {
        /// <summary>
        /// 32-bit FNV-1a over the name's UTF-8 bytes.
        /// </summary>
        public static int HashString(string value)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                hash = (hash ^ b) * 16777619;
            }
            return unchecked((int)hash);
        }
    }
}
