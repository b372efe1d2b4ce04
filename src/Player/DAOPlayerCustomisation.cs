using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// How a player shows to the others: the title chosen, saved and shared over the network.
    /// </summary>
    public class DAOPlayerCustomisation : DataAccessObject
    {
        public DAOPlayerCustomisation()
        {
            AddProperty("SelectedTitleUnlockId", DataAccessPropertyFlags.CloudAuthored | DataAccessPropertyFlags.NetworkShared, () => SelectedTitleUnlockId, value => SelectedTitleUnlockId = value);
        }

        /// <summary>
        /// The unlock id of the title shown under the player's name.
        /// </summary>
        public int SelectedTitleUnlockId { get; set; }
    }
}
