// Stand-in for the Unity engine: Camera. Nothing is drawn; an active camera makes the frame loop
// send OnWillRenderObject to the scripts of the renderers it would draw.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera current { get; internal set; }
    }
}
