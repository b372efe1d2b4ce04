namespace GameDesign
{
    /// <summary>
    /// Whose voice an emote is spoken in: the generic one (None) or that of the vehicle the emote
    /// comes from (Reference).
    /// </summary>
    public enum EmoteBespokeBehaviour
    {
        None,
        Reference,
    }
}
