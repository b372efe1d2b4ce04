namespace Engine
{
    /// <summary>
    /// A camera that draws the world: a game camera or a camera placed in a level.
    /// </summary>
    public interface IRenderCamera
    {
        string GetName();

        GenericTransform GetTransform();
    }
}
