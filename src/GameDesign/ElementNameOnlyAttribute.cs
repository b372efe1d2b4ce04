using System;

namespace GameDesign
{
    /// <summary>
    /// Marks a field that refers to a game-design asset, which the inspector shows by its name only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ElementNameOnlyAttribute : Attribute
    {
    }
}
