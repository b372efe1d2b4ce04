/*
 * A GDElement subclass that adds no members of its own.
 */
namespace GameDesign
{
    public class GDVehicleAudio : GDElement
    {
    }
}
