using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// A player's saved progression, stamped with the platform id of its owner.
    /// </summary>
    public class DAOPlayerProgression : DataAccessObject
    {
        public DAOPlayerProgression()
        {
            AddProperty("ProgressionOwnerId", DataAccessPropertyFlags.CloudAuthored, () => OwnerId, value => OwnerId = value);
            AddProperty("Level", DataAccessPropertyFlags.CloudAuthored, () => Level, value => Level = value);
            AddProperty("XP", DataAccessPropertyFlags.CloudAuthored, () => XP, value => XP = value);
            AddProperty("Boxes", DataAccessPropertyFlags.CloudAuthored, () => Boxes, value => Boxes = value);
            AddProperty("TutorialComplete", DataAccessPropertyFlags.CloudAuthored, () => TutorialComplete, value => TutorialComplete = value);
        }

        /// <summary>
        /// The player's level, from 1.
        /// </summary>
        public int Level { get; set; } = 1;

        public int XP { get; set; }

        /// <summary>
        /// The loot boxes the player has still to open.
        /// </summary>
        public int Boxes { get; set; }

        public bool TutorialComplete { get; set; }

        /// <summary>
        /// The platform id the saved data belongs to.
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// A new profile belongs to the platform id of the manager it joins.
        /// </summary>
        public override void Initialise(DataAccessManager manager)
        {
            OwnerId = manager.PlatformId;
            base.Initialise(manager);
        }
    }
}
