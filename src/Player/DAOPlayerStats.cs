using Engine.DataAccessSystem;

namespace Player
{
    public class DAOPlayerStats : DataAccessObject
    {
        public DAOPlayerStats()
        {
            AddProperty("NumberOfSaves", DataAccessPropertyFlags.CloudAuthored, () => NumberOfSaves, value => NumberOfSaves = value);
            AddProperty("HighestDivision", DataAccessPropertyFlags.CloudAuthored, () => HighestDivision, value => HighestDivision = value);
        }

        public int HighestDivision { get; set; }

        /// <summary>
        /// How many times the profile was saved to the cloud; 0 for a profile never saved.
        /// </summary>
        public int NumberOfSaves { get; set; }
    }
}
