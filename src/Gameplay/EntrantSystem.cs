using System.Collections.Generic;
using GameDesign;
using Player;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module that knows the entrants of the level: the game-design entrant objects alive.
    /// It brings them into the level, one per member of the game lobby, and their vehicles once
    /// the vehicles are chosen; they go with the level's scene.
    /// </summary>
    public class EntrantSystem : MonoBehaviour
    {
        /// <summary>
        /// Metres between the spawn points of a team's row, and between the rows of the two teams,
        /// which face each other.
        /// </summary>
        public const float c_spawnSpacing = 5f;
        public const float c_teamRowDistance = 40f;

        private static EntrantSystem s_instance = null;

        private readonly List<GDEntrantObject> m_entrants = new List<GDEntrantObject>();

        public static EntrantSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The first entrant, in the order they woke, that is controlled on this machine and not
        /// driven by the AI; null when there is none.
        /// </summary>
        public GDEntrantObject LocalLeadEntrant
        {
            get
            {
                List<GDObject> objects = GDModule.Instance().Objects;
                for (int i = 0; i < objects.Count; ++i)
                {
                    GDEntrantObject entrant = objects[i] as GDEntrantObject;
                    if (entrant != null && entrant.IsLocallyControlled && !IsAIDriven(entrant))
                    {
                        return entrant;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The entrant of this machine's lead player; null when there is none.
        /// </summary>
        public GDEntrantObject GetLeadEntrant()
        {
            Player.Persona lead = Player.PersonaManager.Instance().LocalLeadPersona;
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; lead != null && i < objects.Count; ++i)
            {
                GDEntrantObject entrant = objects[i] as GDEntrantObject;
                if (entrant != null && entrant.Persona == lead)
                {
                    return entrant;
                }
            }
            return null;
        }

        public int GetEntrantCount()
        {
            int count = 0;
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                if (objects[i] is GDEntrantObject)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// The entrant of that index, in the order they woke; null when out of range.
        /// </summary>
        public GDEntrantObject GetEntrant(int index)
        {
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDEntrantObject entrant = objects[i] as GDEntrantObject;
                if (entrant != null && index-- == 0)
                {
                    return entrant;
                }
            }
            return null;
        }

        /// <summary>
        /// One entrant per member of the game lobby, at the member's spawn point: members without
        /// one (those who join a network game late too) are brought in, and the entrant of a member
        /// who left goes with its vehicle. An entrant stands for its member, in the member's team
        /// when the match is played in teams; this machine controls those of its own players and AI.
        /// </summary>
        public void BringInEntrants()
        {
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            List<Persona> members = new List<Persona>();
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                members.Add(lobby.GetMemberByArrayIndex(i));
            }
            for (int i = m_entrants.Count - 1; i >= 0; --i)
            {
                GDEntrantObject entrant = m_entrants[i];
                if (entrant != null && members.Remove(entrant.Persona))
                {
                    continue;
                }
                if (entrant != null && entrant.Vehicle != null)
                {
                    Destroy(entrant.Vehicle.gameObject);
                }
                if (entrant != null)
                {
                    Destroy(entrant.gameObject);
                }
                m_entrants.RemoveAt(i);
            }
            bool teams = LevelLoadingContext.Instance().TeamsEnabled;
            for (int i = 0; i < members.Count; ++i)
            {
                DAOLobby daoLobby = members[i].GetDAO<DAOLobby>();
                GameObject go = new GameObject("Entrant" + daoLobby.LobbyIndex);
                go.SetActive(false);
                go.transform.position = GetSpawnPosition(daoLobby);
                go.transform.rotation = GetSpawnRotation(daoLobby);
                GDEntrantObject entrant = go.AddComponent<GDEntrantObject>();
                entrant.Configure(0, members[i].IsLocal);
                entrant.Persona = members[i];
                entrant.Team = teams ? new Team(daoLobby.TeamChoice) : null;
                go.SetActive(true);
                m_entrants.Add(entrant);
            }
        }

        /// <summary>
        /// Each entrant brought in without a vehicle gets the vehicle its member chose (once the
        /// choice is known), at its spawn point: a blank placeholder of the vehicle's name (no
        /// vehicle art or driving model is part of the game's code), with its body and collider,
        /// driven by the AI for an AI member.
        /// </summary>
        public void BringInVehicles()
        {
            for (int i = 0; i < m_entrants.Count; ++i)
            {
                GDEntrantObject entrant = m_entrants[i];
                DAOLobby daoLobby = entrant.Persona.GetDAO<DAOLobby>();
                VehicleProperties properties = VehicleLoaderModule.Instance().GetVehicleProperties(daoLobby.VehicleIndex);
                if (entrant.Vehicle != null || properties == null)
                {
                    continue;
                }
                GameObject go = new GameObject(properties.name);
                go.SetActive(false);
                go.transform.position = GetSpawnPosition(daoLobby);
                go.transform.rotation = GetSpawnRotation(daoLobby);
                go.AddComponent<Rigidbody>();
                go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
                go.AddComponent<GDVehicleAIComponent>().IsAIControlled = entrant.Persona.IsNPC;
                go.AddComponent<GDVehicleObject>().Configure(GDObjectType.Vehicle, entrant.IsLocallyControlled);
                go.SetActive(true);
                go.GetComponent<GDVehicleObject>().SetOwner(entrant);
            }
        }

        /// <summary>
        /// The member's spawn point: its spawn index along its team's row.
        /// </summary>
        public static Vector3 GetSpawnPosition(DAOLobby daoLobby)
        {
            return new Vector3(daoLobby.SpawnIndex * c_spawnSpacing, 0f, (int)daoLobby.TeamChoice * c_teamRowDistance);
        }

        private static Quaternion GetSpawnRotation(DAOLobby daoLobby)
        {
            return Quaternion.Euler(0f, (int)daoLobby.TeamChoice * 180f, 0f);
        }

        private static bool IsAIDriven(GDEntrantObject entrant)
        {
            GDVehicleObject vehicle = entrant.Vehicle;
            return vehicle != null && vehicle.VehicleAI.IsAIControlled;
        }

        void Awake()
        {
            s_instance = this;
        }

        /// <summary>
        /// While a level is played the entrants follow the game lobby, and once the vehicles are
        /// chosen they get theirs.
        /// </summary>
        void Update()
        {
            if (!GameStateLevel.Instance().IsFullyActive)
            {
                return;
            }
            BringInEntrants();
            LevelFlow flow = LevelFlow.Instance();
            if (flow != null && flow.CurrentState > ELevelFlowState.VehicleSelection && flow.CurrentState != ELevelFlowState.Invalid)
            {
                BringInVehicles();
            }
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
