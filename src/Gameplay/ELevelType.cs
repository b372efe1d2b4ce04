/*
 * The three kinds of level; LevelProperties starts new levels as Debug.
 */
namespace Gameplay
{
    public enum ELevelType
    {
        Debug,
        Track,
        Arena,
    }
}
