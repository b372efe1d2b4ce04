/*
 * Five shape kinds, as plain values that cannot be combined like flags.
 */
namespace GameDesign
{
    public enum GDShapeType
    {
        Sphere,
        Cone,
        SphereSection,
        Beam,
        SquareBeam,
    }
}
