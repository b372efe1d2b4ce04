/*
 * The six ways of comparing two values, as plain enum values.
 */
namespace GameDesign
{
    public enum GDComparator
    {
        EqualTo,
        NotEqualTo,
        GreaterThan,
        LessThan,
        GreaterOrEqualTo,
        LessOrEqualTo,
    }
}
