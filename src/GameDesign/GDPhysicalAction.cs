namespace GameDesign
{
    /// <summary>
    /// An action that works on physics, run in the physics steps.
    /// </summary>
    public abstract class GDPhysicalAction : GDAction
    {
    }
}
