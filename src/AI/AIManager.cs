using System.Collections.Generic;
using GameDesign;
using Gameplay;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// The game module of the AI: the game mode it plays, the vehicles it avoids or ignores, the
    /// capture-the-flag roles of each team's AI vehicles and the flags, and the blackboard of
    /// requests to their AI.
    /// </summary>
    public class AIManager : MonoBehaviour
    {
        /// <summary>
        /// What an AI vehicle does in capture the flag: takes the enemy flag (Offensive), guards its
        /// own (Defensive) or neither.
        /// </summary>
        public enum CTFRole
        {
            Neutral,
            Offensive,
            Defensive,
        }

        private static AIManager s_instance = null;

        private readonly List<GDVehicleObject> m_avoidedVehicles = new List<GDVehicleObject>();
        private readonly List<GDVehicleObject> m_ignoredVehicles = new List<GDVehicleObject>();
        private readonly List<GDVehicleObject> m_teamMembers = new List<GDVehicleObject>();
        private readonly Dictionary<GDContraptionObjectiveObject, FlagInformation> m_flags = new Dictionary<GDContraptionObjectiveObject, FlagInformation>();
        private readonly Blackboard m_blackboard = new Blackboard();

        public static AIManager Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The mode of the level; it decides the kind of AI a vehicle gets.
        /// </summary>
        public EGameMode GameMode { get; set; }

        public Blackboard Blackboard { get { return m_blackboard; } }

        /// <summary>
        /// Has the AI steer around the vehicle; null is ignored.
        /// </summary>
        public void SetupVehicleToBeAvoided(GDVehicleObject vehicle)
        {
            AddVehicle(m_avoidedVehicles, vehicle);
        }

        public void RemoveVehicleFromAvoidedVehicles(GDVehicleObject vehicle)
        {
            m_avoidedVehicles.Remove(vehicle);
        }

        public bool ShouldBeAvoided(GDVehicleObject vehicle)
        {
            return m_avoidedVehicles.Contains(vehicle);
        }

        /// <summary>
        /// Has the AI take no notice of the vehicle (as a target or a threat); null is ignored.
        /// </summary>
        public void SetupVehicleToBeIgnored(GDVehicleObject vehicle)
        {
            AddVehicle(m_ignoredVehicles, vehicle);
        }

        public void RemoveVehicleFromIgnoredVehicles(GDVehicleObject vehicle)
        {
            m_ignoredVehicles.Remove(vehicle);
        }

        public bool ShouldBeIgnored(GDVehicleObject vehicle)
        {
            return m_ignoredVehicles.Contains(vehicle);
        }

        public void GetRolesCountForTeam(TeamManager.TeamID team, out int offensiveCount, out int defensiveCount, out int neutralCount)
        {
            offensiveCount = 0;
            defensiveCount = 0;
            neutralCount = 0;
            List<GDVehicleObject> members = GetTeamMembers(team);
            for (int i = 0; i < members.Count; ++i)
            {
                switch (members[i].VehicleAI.CTFRole)
                {
                    case CTFRole.Offensive: ++offensiveCount; break;
                    case CTFRole.Defensive: ++defensiveCount; break;
                    default: ++neutralCount; break;
                }
            }
        }

        /// <summary>
        /// The team's live AI-driven vehicles, in the order they woke, in a list the manager reuses
        /// at the next call.
        /// </summary>
        public List<GDVehicleObject> GetTeamMembers(TeamManager.TeamID team)
        {
            m_teamMembers.Clear();
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDVehicleObject vehicle = objects[i] as GDVehicleObject;
                if (vehicle != null && vehicle.IsValid && vehicle.VehicleAI.IsAIControlled && vehicle.Team != null && vehicle.Team.ID == team)
                {
                    m_teamMembers.Add(vehicle);
                }
            }
            return m_teamMembers;
        }

        /// <summary>
        /// The flag the vehicle goes for: an enemy team's (offensive) or its own team's; null when
        /// the level has no such flag or the vehicle no team.
        /// </summary>
        public FlagInformation GetFlagInformationForVehicle(GDVehicleObject vehicle, bool offensive)
        {
            if (vehicle.Team == null)
            {
                return null;
            }
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDContraptionObjectiveObject flag = objects[i] as GDContraptionObjectiveObject;
                if (flag != null && (flag.Team == vehicle.Team.ID) != offensive)
                {
                    FlagInformation information;
                    if (!m_flags.TryGetValue(flag, out information))
                    {
                        information = new FlagInformation(flag);
                        m_flags.Add(flag, information);
                    }
                    return information;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the vehicle carries an objective (a flag, a bomb).
        /// </summary>
        public bool IsVehicleCarryingObjective(GDVehicleObject vehicle)
        {
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDContraptionObjectiveObject objective = objects[i] as GDContraptionObjectiveObject;
                if (objective != null && objective.CurrentState == GDContraptionObjectiveObject.EState.eCarried && objective.Carrier == vehicle)
                {
                    return true;
                }
            }
            return false;
        }

        private static void AddVehicle(List<GDVehicleObject> vehicles, GDVehicleObject vehicle)
        {
            if (vehicle != null && !vehicles.Contains(vehicle))
            {
                vehicles.Add(vehicle);
            }
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
