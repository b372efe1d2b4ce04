namespace GameDesign
{
    /// <summary>
    /// The status effects shown on a vehicle.
    /// </summary>
    public class GDStatusSetup : GDElement
    {
    }
}
