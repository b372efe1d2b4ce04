// Stand-in for the Unity engine: SystemInfo. The host has no GPU; the answers come from a fixed table.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Every format in TextureFormat counts as supported.</summary>
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return Enum.IsDefined(typeof(TextureFormat), format);
        }
    }
}
