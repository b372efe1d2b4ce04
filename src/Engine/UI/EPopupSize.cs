namespace Engine.UI
{
    /// <summary>
    /// The size of a popup's panel; the value is the one the pages pass as a number.
    /// </summary>
    public enum EPopupSize
    {
        Small = 10,
    }
}
