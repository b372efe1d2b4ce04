namespace Gameplay
{
    /// <summary>
    /// Which camera the level's intro shows: its own intro camera, then the game camera.
    /// </summary>
    public enum EStartSequenceIntroCamera
    {
        IntroCamera,
        GameCamera,
    }
}
