using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// A player's saved season data, stamped with the platform id of its author.
    /// </summary>
    public class DAOPlayerSeason : DataAccessObject
    {
        public DAOPlayerSeason()
        {
            AddProperty("SeasonOwnerId", DataAccessPropertyFlags.CloudAuthored, () => OwnerId, value => OwnerId = value);
            AddProperty("Division", DataAccessPropertyFlags.CloudAuthored, () => Division, value => Division = value);
        }

        /// <summary>
        /// The player's ranked division this season (an index of the division properties).
        /// </summary>
        public int Division { get; set; }

        /// <summary>
        /// The platform id the season data belongs to.
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// New season data belongs to the platform id of the manager it joins.
        /// </summary>
        public override void Initialise(DataAccessManager manager)
        {
            OwnerId = manager.PlatformId;
            base.Initialise(manager);
        }
    }
}
