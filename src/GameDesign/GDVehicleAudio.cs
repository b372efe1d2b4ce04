namespace GameDesign
{
    /// <summary>
    /// The sounds of a vehicle.
    /// </summary>
    public class GDVehicleAudio : GDElement
    {
    }
}
