/*
 * A flags enum of two bits; Vehicle | Deployable, which is 3, covers both.
 */
namespace GameDesign
{
    [System.Flags]
    public enum GDObjectType
    {
        Vehicle = 1 << 0,
        Deployable = 1 << 1,
    }
}
