namespace GameDesign
{
    /// <summary>
    /// How a rotation is applied to an object's orientation: in its local space (Direction) or to its
    /// forward vector (Relative).
    /// </summary>
    public enum GDTransformType
    {
        Direction,
        Relative,
    }
}
