namespace Gameplay
{
    /// <summary>
    /// The rules a level is played by.
    /// </summary>
    public enum EGameMode
    {
        Race,
        CaptureTheFlag,
    }
}
