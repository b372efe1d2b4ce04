// Stand-in for the Unity engine: Light, a data holder (nothing is lit).
namespace UnityEngine
{
    /// <summary>
    /// A light source; it keeps the intensity set (1 by default, as in Unity).
    /// </summary>
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
