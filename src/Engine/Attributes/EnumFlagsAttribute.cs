using System;

namespace Engine
{
    /// <summary>
    /// Marks an enum field whose members combine as flags, so the inspector offers a mask.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumFlagsAttribute : Attribute
    {
    }
}
