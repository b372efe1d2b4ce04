/*
 * A flags enum with one bit per category, so values combine; for example Hazard | PhysicalObject
 * is 17.
 */
namespace GameDesign
{
    [System.Flags]
    public enum GDObjectCategory
    {
        Hazard = 1 << 0,
        KillMarker = 1 << 1,
        AbilityItem = 1 << 2,
        FluffObject = 1 << 3,
        PhysicalObject = 1 << 4,
    }
}
