/*
 * A flags enum with one bit so far: CriticalHit is bit 0, and further flags take later bits.
 */
namespace GameDesign
{
    [System.Flags]
    public enum GDContextFlag
    {
        CriticalHit = 1 << 0,
    }
}
