// Stand-in for the Unity engine: Resources. No assets are shipped, so nothing is found.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path);
        }

        public static void UnloadUnusedAssets()
        {
            System.GC.Collect();
        }
    }
}
