namespace GameDesign
{
    /// <summary>
    /// An object that carries others as it moves (a lift, a ferry); world FX played on it move with
    /// it.
    /// </summary>
    public class GDMovingPlatform : GDObject
    {
    }
}
