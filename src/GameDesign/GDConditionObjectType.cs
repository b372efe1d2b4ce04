/*
 * Passes when the selected object's type overlaps m_isOfType and, unless m_andHasRelation is 0,
 * its relationship to the 'with' object overlaps m_andHasRelation.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectType : GDCondition
	{
		[Tooltip("The object of which we want to test the type")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		[Tooltip("The object to test the relation with")]
		[SerializeField] GDObjectSelectorSingle m_withObject;
		
		[Tooltip("Check if the object is of a specific type")]
		[SerializeField] [EnumFlags] protected GDObjectType m_isOfType = GDObjectType.Vehicle;
		
		[Tooltip("Check if the object has a specific relation with 'Which Object'")]
		[SerializeField] [EnumFlags] protected GDObjectRelationship m_andHasRelation = GDObjectRelationship.Self | GDObjectRelationship.Ally | GDObjectRelationship.Enemy;
	
		/// <summary>
		/// Every failed check falls through to this setting, not only a missing object: with
		/// IgnoreAndReturnTrue, a Deployable tested against the default Vehicle type gives true.
		/// </summary>
		[Tooltip("The behaviour when invalid objects are being passed in")]
		[SerializeField] GDConditionInvalidBehaviour m_behaviourWhenInvalid = GDConditionInvalidBehaviour.IgnoreAndReturnFalse;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			GDObject withObject = context.SelectObject(m_withObject);
			if(objectToTest != null)
			{
				GDObjectType type = objectToTest.GetObjectType();
				
				if((type & m_isOfType) != 0)
				{
					// A relation mask of 0 skips the relationship test, so the type alone decides.
					if(m_andHasRelation == 0)
					{
						return true;
					}
					else
					{
						GDObjectRelationship relation = objectToTest.CalculateObjectRelationship(withObject);
						if((relation & m_andHasRelation) != 0)
						{
							return true;
						}
					}
				}
			}

			// property was invalid
			return m_behaviourWhenInvalid == GDConditionInvalidBehaviour.IgnoreAndReturnTrue
				|| m_behaviourWhenInvalid == GDConditionInvalidBehaviour.WarnAndReturnTrue;
		}
	}
}
