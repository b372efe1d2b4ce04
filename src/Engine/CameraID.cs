namespace Engine
{
    /// <summary>
    /// The cameras the camera manager drives: the game's, and the one of the menus' 3D scenes.
    /// </summary>
    public enum CameraID
    {
        GameCamera0,
        UiCamera0,
    }
}
