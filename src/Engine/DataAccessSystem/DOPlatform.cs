using System.Collections.Generic;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The platform account of a player: its name, read from Steam for the account signed in on
    /// this machine. The platform takes no game values, so what is written stays held here.
    /// </summary>
    public class DOPlatform : DataObject
    {
        /// <summary>
        /// The key of the player's name among the platform values.
        /// </summary>
        public const string c_playerNameKey = "PlayerName";

        public DOPlatform(DataAccessManager manager, bool readEnabled, bool writeEnabled)
            : base(manager, DataAccessPropertyFlags.Platform, readEnabled, writeEnabled)
        {
        }

        /// <summary>
        /// The platform object for the manager's owner: the NPC description for an NPC or a guest,
        /// else the platform account.
        /// </summary>
        public static DataObject GetPlatformDataObject(DataAccessManager manager, bool readEnabled, bool writeEnabled)
        {
            if (manager.OwnerType == DataOwnerType.PersonaNPC || manager.OwnerType == DataOwnerType.PersonaGuest)
            {
                return new DOPlatformNPC(manager, readEnabled, writeEnabled);
            }
            return new DOPlatform(manager, readEnabled, writeEnabled);
        }

        /// <summary>
        /// Only the account signed in here can be read: the owner's platform id must be the local
        /// lead's, and Steam must give a name.
        /// </summary>
        protected override bool LoadFromOrigin(Dictionary<string, string> values)
        {
            if (Manager.PlatformId != Player.PersonaManager.ConstructLocalLeadPlatformId().Value)
            {
                return false;
            }
            string name = Steam.SteamModule.GetLoggedInUserName();
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            values[c_playerNameKey] = name;
            return true;
        }
    }
}
