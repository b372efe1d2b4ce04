using System;

namespace Engine.UI
{
    /// <summary>
    /// Marks a field of a page or widget that the page's view sets. The view builder gives each
    /// such field left empty a blank placeholder widget.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowInUiEditorAttribute : Attribute
    {
    }
}
