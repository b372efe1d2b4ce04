/*
 * Passes when the selected object reports that it is locally controlled; when no object is
 * selected the result is false.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectIsLocallyControlled : GDCondition
	{
		[Tooltip("The object of which we want to test the type")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				return objectToTest.IsLocallyControlled;
			}
			
			return false;
		}
	}
}
