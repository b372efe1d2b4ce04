/*
 * Trigger handler that, when a collider carrying a GDVehicleObject enters, checks for vehicle AI
 * and an NPC entrant, then casts the AI logic to VehicleAILogicRace and returns if it is not one.
 */
using UnityEngine;
using GameDesign;

namespace Engine
{
	public class RaceNavMeshComponent : MonoBehaviour
	{
        public void Awake()
        {
            
        }

        public void OnTriggerEnter(Collider other)
		{
			// Find if this is a racing vehicle

			GDVehicleObject veh = other.gameObject.GetComponent<GDVehicleObject>();
			if (veh && veh.VehicleAI && veh.Entrant.Persona.IsNPC)
			{
				VehicleAILogicRace racingLogic = veh.VehicleAI.AILogic as VehicleAILogicRace;
				if (racingLogic == null)
					return;
			}
		}
	}
}
