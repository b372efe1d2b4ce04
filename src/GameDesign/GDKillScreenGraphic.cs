namespace GameDesign
{
    /// <summary>
    /// The picture the kill screen shows for what made the kill.
    /// </summary>
    public class GDKillScreenGraphic : GDElement
    {
    }
}
