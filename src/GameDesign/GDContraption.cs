namespace GameDesign
{
    /// <summary>
    /// The design asset of a contraption of a level (a pad, a transporter, a hazard); the
    /// contraption object in the level runs it.
    /// </summary>
    [Engine.GameAsset(8, Category = "GameDesignContraption", PrefixWithType = true, RemovePrefix = "GDContraption")]
    public abstract class GDContraption : GDElement
    {
    }
}
