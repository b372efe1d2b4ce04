using System;

namespace Engine.UI
{
    /// <summary>
    /// Marks a public method of a page, with no arguments, as a handler that action sets, buttons
    /// and popups reach by its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UiActionableAttribute : Attribute
    {
    }
}
