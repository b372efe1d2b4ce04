using System;
using System.Collections.Generic;

namespace Engine.Common
{
    /// <summary>
    /// Helpers for enum types.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// The number of distinct values of the enum (a name that repeats another's value is not
        /// counted again).
        /// </summary>
        public static int Count<TEnum>() where TEnum : struct, Enum
        {
            return new HashSet<TEnum>((TEnum[])Enum.GetValues(typeof(TEnum))).Count;
        }
    }
}
