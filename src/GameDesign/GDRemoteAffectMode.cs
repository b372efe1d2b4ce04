namespace GameDesign
{
    /// <summary>
    /// Which changes are applied in a network game: by a source (the context's Self) that this
    /// machine controls or not, to a target that this machine controls or not.
    /// </summary>
    [System.Flags]
    public enum GDRemoteAffectMode
    {
        LocalAffectsLocal = 1 << 0,
        RemoteAffectsLocal = 1 << 1,
        LocalAffectsRemote = 1 << 2,
        RemoteAffectsRemote = 1 << 3,
    }
}
