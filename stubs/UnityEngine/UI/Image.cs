// Stand-in for the Unity engine: UnityEngine.UI.Image, a data holder (nothing is drawn).
namespace UnityEngine.UI
{
    /// <summary>
    /// A picture of the UI: the sprite it shows and how much of it is filled (0..1).
    /// </summary>
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
}
