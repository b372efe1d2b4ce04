namespace GameDesign
{
    /// <summary>
    /// A player or AI taking part in the level. It owns itself and the objects it places, so it is
    /// the owner every object of its side reports.
    /// </summary>
    public class GDEntrantObject : GDObject
    {
    }
}
