namespace GameDesign
{
    /// <summary>
    /// The sounds an object makes against the surfaces it touches.
    /// </summary>
    public class GDPhysicalSurfaceAudio : GDElement
    {
    }
}
