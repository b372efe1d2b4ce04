using Engine.DataAccessSystem;
using Gameplay;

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

        /// <summary>
        /// The player's choice of that vehicle, dressed as far as the unlocks allow; vehicles
        /// carry nothing to dress yet, so it is the vehicle itself.
        /// </summary>
        public VehicleChoice GetVehicleCustomisation(VehicleProperties vehicle, DAOPlayerUnlocks unlocks)
        {
            return new VehicleChoice(vehicle.VehicleName);
        }
    }
}
