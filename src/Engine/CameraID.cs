namespace Engine
{
    /// <summary>
    /// The cameras the camera manager drives.
    /// </summary>
    public enum CameraID
    {
        GameCamera0,
    }
}
