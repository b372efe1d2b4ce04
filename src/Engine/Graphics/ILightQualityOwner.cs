/*
 * An interface with no members, so a type can implement it only as a marker.
 */
namespace Engine.Graphics
{
    public interface ILightQualityOwner
    {
    }
}
