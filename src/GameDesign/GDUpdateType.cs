using System;

namespace GameDesign
{
    /// <summary>
    /// The update passes a game subsystem takes part in.
    /// </summary>
    [Flags]
    public enum GDUpdateType
    {
        None = 0,
        Update = 1,
    }
}
