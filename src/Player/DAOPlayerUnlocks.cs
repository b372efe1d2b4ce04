using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// What a player has unlocked, which limits the customisation they may use.
    /// </summary>
    public class DAOPlayerUnlocks : DataAccessObject
    {
    }
}
