using System;

namespace Engine
{
    /// <summary>
    /// Marks a property that the inspector shows and edits while the game runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExposePropertyAttribute : Attribute
    {
    }
}
