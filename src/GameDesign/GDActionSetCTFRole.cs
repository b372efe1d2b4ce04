/*
 * In Capture the Flag mode, gives the owning vehicle's AI a new role and then may move one
 * teammate to another role. After the change the team's role counts are read: one more defender
 * than attacker is left alone. Otherwise the role to hand out is Offensive when attackers are as
 * many as or more than defenders, and Defensive in any other case. Among eligible teammates, the
 * one closest to the matching flag gets that role, and a flag-status request is posted for it.
 */
using Engine;
using AI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionSetCTFRole : GDAction
    {
        /// <summary>
        /// Compared against squared distances so no square root is needed; 5625 is a radius of 75
        /// units.
        /// </summary>
        private const float c_nearObjectiveRadiusSqr = 5625f;
        [SerializeField]
        private AIManager.CTFRole m_roleToApply;

        public override void Execute(ref GDContext context)
        {
            GDVehicleObject vehicle = context.OwnerVehicle;
            AIManager aiManager = AIManager.Instance();

            // No rebalancing happens outside this game mode or when the vehicle already has the
            // role.
            if (aiManager.GameMode != Gameplay.EGameMode.CaptureTheFlag || vehicle.VehicleAI.CTFRole == m_roleToApply)
            {
                return;
            }

            vehicle.VehicleAI.CTFRole = m_roleToApply;

            int offensiveCount = 0;
            int defensiveCount = 0;
            int neutralCount = 0;
            // The counts are taken after the assignment above, so they include this vehicle. The
            // out arguments come in defensive, offensive, neutral order.
            aiManager.GetRolesCountForTeam(vehicle.Team.ID, out defensiveCount, out offensiveCount, out neutralCount);
            // e.g. 3 defensive and 2 offensive returns here; 2 and 2 continue.
            if (defensiveCount - offensiveCount == 1)
            {
                return;
            }

            List<GDVehicleObject> teamVehicles = aiManager.GetTeamMembers(vehicle.Team.ID);
            
            FlagInformation offensiveObjective = AIManager.Instance().GetFlagInformationForVehicle(vehicle, true);
            FlagInformation defensiveObjective = null;
            GDVehicleObject closestVehicle = null;

            float closestVehicleSqrDist = float.MaxValue;
            AIManager.CTFRole checkAgainstRole = AIManager.CTFRole.Neutral;

            // Ties count here, e.g. 2 offensive and 2 defensive hand out Offensive, with distance
            // measured to the flag given by the true query. Otherwise Defensive is handed out and
            // distance is measured to the flag given by the false query.
            if (offensiveCount >= defensiveCount)
            {
                checkAgainstRole = AIManager.CTFRole.Offensive;
                defensiveObjective = offensiveObjective;
            }
            else
            {
                checkAgainstRole = AIManager.CTFRole.Defensive;
                defensiveObjective = AIManager.Instance().GetFlagInformationForVehicle(vehicle, false);
            }

            int teamVehiclesCount = teamVehicles.Count;
            for (int i = 0; i < teamVehiclesCount; ++i)
            {
                // The vehicle just given its role, vehicles that already hold the target role and
                // those carrying a flag are never reassigned.
                if(teamVehicles[i] == vehicle || teamVehicles[i].VehicleAI.CTFRole == checkAgainstRole || AIManager.Instance().IsVehicleCarryingObjective(teamVehicles[i]))
                {
                    continue;
                }

                if (teamVehicles[i].VehicleAI.CTFRole == AIManager.CTFRole.Offensive)
                {
                    // Only reachable when Defensive is being handed out, since vehicles already
                    // Offensive are skipped otherwise. Attackers within 75 units of their
                    // objective flag keep their role.
                    if((offensiveObjective.Flag.transform.position - teamVehicles[i].transform.position).sqrMagnitude < c_nearObjectiveRadiusSqr)
                    {
                        continue;
                    }
                }

                float dist = (defensiveObjective.Flag.transform.position - teamVehicles[i].transform.position).sqrMagnitude;
                // Strict less-than, so among equal distances the earliest teammate in the list
                // wins.
                if (dist < closestVehicleSqrDist)
                {
                    closestVehicle = teamVehicles[i];
                    closestVehicleSqrDist = dist;
                }
            }

            // Null when no teammate qualified; then only the first vehicle's role has changed.
            if(closestVehicle != null)
            {
                closestVehicle.VehicleAI.CTFRole = checkAgainstRole;
                // The request is posted for the reassigned vehicle only.
                AIManager.Instance().Blackboard.PostRequest(closestVehicle, Blackboard.ERequestType.StatusOfFlags);
            }
        }
    }
}
