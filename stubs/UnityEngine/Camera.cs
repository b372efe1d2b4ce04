// Stand-in for the Unity engine: Camera. Nothing is drawn; an active camera makes the frame loop
// send OnWillRenderObject to the scripts of the renderers it would draw. The lens values are kept
// as set.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera current { get; internal set; }

        /// <summary>The vertical field of view, in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;
    }
}
