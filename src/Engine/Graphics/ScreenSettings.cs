using UnityEngine;

namespace Engine.Graphics
{
    /// <summary>
    /// Display settings. The resolution is taken at startup, before the engine changes it.
    /// </summary>
    public static class ScreenSettings
    {
        public static Resolution StartupResolution { get; private set; }

        public static void DetermineStartupResolution()
        {
            StartupResolution = Screen.currentResolution;
        }
    }
}
