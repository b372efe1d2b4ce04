namespace GameDesign
{
    /// <summary>
    /// The emotes a vehicle's driver can play.
    /// </summary>
    public class GDEmoteGroup : GDElement
    {
    }
}
