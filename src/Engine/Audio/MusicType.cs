namespace Engine.Audio
{
    /// <summary>
    /// The music tracks: the title screen's and the front end's.
    /// </summary>
    public enum MusicType
    {
        Boot,
        FrontEnd,
    }
}
