using System;

namespace Engine
{
    /// <summary>
    /// Settings of the error handler, kept in the boot config.
    /// </summary>
    [Serializable]
    public class ErrorHandlerOptions
    {
    }
}
