/*
 * Passes when the selected object equals, by ==, the vehicle of the local lead entrant; a missing
 * object gives false.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectIsLeadPlayer : GDCondition
	{
		[Tooltip("The object of which we want to test the type")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;

		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				return Gameplay.EntrantSystem.Instance().LocalLeadEntrant.Vehicle == objectToTest;
			}

			return false;
		}
	}
}
