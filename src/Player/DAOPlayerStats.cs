using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// A player's saved counters.
    /// </summary>
    public class DAOPlayerStats : DataAccessObject
    {
        public DAOPlayerStats()
        {
            AddProperty("NumberOfSaves", DataAccessPropertyFlags.CloudAuthored, () => NumberOfSaves, value => NumberOfSaves = value);
        }

        /// <summary>
        /// How many times the profile was saved to the cloud; 0 for a profile never saved.
        /// </summary>
        public int NumberOfSaves { get; set; }
    }
}
