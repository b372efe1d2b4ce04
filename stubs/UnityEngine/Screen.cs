// Stand-in for the Unity engine: Screen. There is no display; the host's resolution is kept here.
namespace UnityEngine
{
    public static class Screen
    {
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
    }
}
