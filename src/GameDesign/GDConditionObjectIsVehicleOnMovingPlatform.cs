/*
 * Passes when the selected object is a vehicle whose physics body state reports it is on a moving
 * platform; non-vehicles and missing objects give false.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectIsVehicleOnMovingPlatform : GDCondition
	{
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
	
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				GDVehicleObject vehicle = objectToTest as GDVehicleObject;
				if(vehicle != null)
				{
					return vehicle.VehiclePhysics.VehicleSimulator.getBodyState().IsOnMovingPlatform();
				}
			}
			return false;
		}
	}
}
