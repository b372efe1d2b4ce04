// Stand-in for the Unity engine: Sprite, an image asset; only referenced by settings here, nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
