namespace GameDesign
{
    /// <summary>
    /// An arithmetic operation of <see cref="GDOperator"/>; None leaves the value as it is.
    /// </summary>
    public enum GDOperatorType
    {
        None,
        Add,
        Subtract,
        Multiply,
        Divide,
    }
}
