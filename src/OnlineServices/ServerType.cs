namespace OnlineServices
{
    /// <summary>
    /// The back-end environment that the online services talk to.
    /// </summary>
    public enum ServerType
    {
        SIT,
    }
}
