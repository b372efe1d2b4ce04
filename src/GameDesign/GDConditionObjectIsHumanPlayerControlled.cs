/*
 * Passes when the selected object's owning entrant has a persona that is not an NPC; a missing
 * object or owner gives false.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectIsHumanPlayerControlled : GDCondition
	{
		[Tooltip("The object of which we want to test the type")]
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				GDEntrantObject owner = objectToTest.Context.Owner;
				if(owner != null)
				{
					return !owner.Persona.IsNPC;
				}
			}

			return false;
		}
	}
}
