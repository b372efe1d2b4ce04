using System;
using System.Collections.Generic;

namespace Engine.Common
{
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
