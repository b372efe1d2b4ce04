namespace Gameplay
{
    /// <summary>
    /// The start lights: hidden, the countdown's last three seconds, then go.
    /// </summary>
    public enum EStartSequenceLights
    {
        Hidden,
        Three,
        Two,
        One,
        Go,
    }
}
