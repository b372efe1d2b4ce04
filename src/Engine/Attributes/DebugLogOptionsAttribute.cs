using System;

namespace Engine
{
    /// <summary>
    /// How the debug log shows the entries of a type: its colour (0xRRGGBB) and which parts are shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DebugLogOptionsAttribute : Attribute
    {
        public DebugLogOptionsAttribute(int colour, Type type)
        {
            Colour = colour;
            Type = type;
        }

        public int Colour { get; private set; }
        public Type Type { get; private set; }
        public DebugEntryManager.ShowLogMode ShowLog { get; set; }
        public bool ShowTimeStamp { get; set; }
        public bool ShowHierarchyIndicator { get; set; }
        public bool ShowPropertyLayout { get; set; }
    }
}
