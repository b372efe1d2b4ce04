/*
 * Passes when the selected object's context owns at least one non-null object whose category is
 * KillMarker.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionHasActiveKillMarker : GDCondition
	{
		[Tooltip("The object of which we want to test the type")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				if(objectToTest.Context.OwnedObjects != null)
				{
					// Returns on the first kill marker found; a missing object or a null
					// owned-object list gives false.
					for( int it = 0, count = objectToTest.Context.OwnedObjects.Count; it < count; ++it)
					{
						GDObject ownedObject = objectToTest.Context.OwnedObjects[it];
						if(ownedObject != null && ownedObject.GetObjectCategory() == GDObjectCategory.KillMarker)
							return true;
					}
				}
			}

			return false;
		}
	}
}
