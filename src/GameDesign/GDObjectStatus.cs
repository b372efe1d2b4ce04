/*
 * The statuses of a design object, as plain values rather than combinable flags.
 */
namespace GameDesign
{
    public enum GDObjectStatus
    {
        Active,
        Inactive,
        Destroyed,
        Teleporting,
        Replaced,
        Disabled,
    }
}
