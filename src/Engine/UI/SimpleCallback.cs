namespace Engine.UI
{
    /// <summary>
    /// A handler without arguments: a popup button's or a play tile's press, or the end of a flow.
    /// </summary>
    public delegate void SimpleCallback();
}
