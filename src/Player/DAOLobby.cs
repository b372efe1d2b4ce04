using Engine.DataAccessSystem;
using Gameplay;

namespace Player
{
    /// <summary>
    /// A persona's place in the lobby: slot, spawn point, team, vehicle, host flag and the name
    /// shown, all shared with the other players of a network game. The name comes from the
    /// platform account.
    /// </summary>
    public class DAOLobby : DataAccessObject
    {
        /// <summary>
        /// The longest name shown; longer platform names are cut.
        /// </summary>
        public const int c_maxNameLength = 16;

        /// <summary>
        /// The name as shown: the platform name cut to <see cref="c_maxNameLength"/> characters.
        /// </summary>
        public string m_truncatedName = string.Empty;

        /// <summary>
        /// The chosen vehicle's index; -1 for none.
        /// </summary>
        public int VehicleIndex = -1;

        public DAOLobby()
        {
            AddProperty(DOPlatform.c_playerNameKey, DataAccessPropertyFlags.Platform | DataAccessPropertyFlags.NetworkShared, () => m_truncatedName, value => m_truncatedName = Truncate(value));
            AddProperty("LobbyIndex", DataAccessPropertyFlags.NetworkShared, () => LobbyIndex, value => LobbyIndex = value);
            AddProperty("SpawnIndex", DataAccessPropertyFlags.NetworkShared, () => SpawnIndex, value => SpawnIndex = value);
            AddProperty("TeamChoice", DataAccessPropertyFlags.NetworkShared, () => TeamChoice, value => TeamChoice = value);
            AddProperty("VehicleIndex", DataAccessPropertyFlags.NetworkShared | DataAccessPropertyFlags.NetworkSignal_VehicleSelection, () => VehicleIndex, value => VehicleIndex = value);
            AddProperty("VehicleLockedIndex", DataAccessPropertyFlags.NetworkShared | DataAccessPropertyFlags.NetworkSignal_VehicleSelection, () => VehicleLockedIndex, value => VehicleLockedIndex = value);
            AddProperty("FELobbyGroupID", DataAccessPropertyFlags.NetworkShared, () => FELobbyGroupID, value => FELobbyGroupID = value);
            AddProperty("IsHost", DataAccessPropertyFlags.NetworkShared, () => IsHost, value => IsHost = value);
        }

        public byte LobbyIndex { get; set; }
        public byte SpawnIndex { get; set; }
        public TeamManager.TeamID TeamChoice { get; set; }

        /// <summary>
        /// The vehicle the persona is held to; -1 for none.
        /// </summary>
        public int VehicleLockedIndex { get; set; } = -1;

        public bool IsHost { get; set; }

        /// <summary>
        /// The id of the front-end lobby group the persona came to the game with; matchmaking
        /// names teams by these groups.
        /// </summary>
        public ulong FELobbyGroupID { get; set; }

        private static string Truncate(string name)
        {
            if (name == null)
            {
                return string.Empty;
            }
            return name.Length > c_maxNameLength ? name.Substring(0, c_maxNameLength) : name;
        }
    }
}
