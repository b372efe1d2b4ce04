namespace Engine.Graphics
{
    /// <summary>
    /// Something that drives a light through its light quality.
    /// </summary>
    public interface ILightQualityOwner
    {
    }
}
