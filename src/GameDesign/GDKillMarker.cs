namespace GameDesign
{
    /// <summary>
    /// The mark shown over the victim of a kill.
    /// </summary>
    public class GDKillMarker : GDElement
    {
    }
}
