/*
 * Passes when the selected object's category shares at least one flag with m_isOfCategory.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectCategory : GDCondition
	{
		[Tooltip("The object of which we want to test the category")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		[Tooltip("Check if the object is of a specific category")]
		[SerializeField] [EnumFlags] protected GDObjectCategory m_isOfCategory = 0;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				GDObjectCategory cat = objectToTest.GetObjectCategory();
				if((cat & m_isOfCategory) != 0)
				{
					return true;
				}
			}

			return false;
		}
	}
}
