// Stand-in for the Unity engine: Screen. There is no display; the host's resolution is kept here.
namespace UnityEngine
{
    public static class Screen
    {
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static bool fullScreen = true;

        public static int width
        {
            get { return currentResolution.width; }
        }

        public static int height
        {
            get { return currentResolution.height; }
        }
    }
}
