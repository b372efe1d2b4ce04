/*
 * Passes when the selected object's status equals m_status exactly, Active by default; this is an
 * equality test, not a flag test, and a missing object gives false.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectStatus : GDCondition
	{
		[Tooltip("The object of which we want to test the type")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		[Tooltip("Check the status")]
		[SerializeField] protected GDObjectStatus m_status = GDObjectStatus.Active;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				return objectToTest.Status == m_status;
			}
			
			return false;
		}
	}
}
