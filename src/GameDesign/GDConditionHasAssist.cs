/*
 * Passes when the 'with' object's action tracking component finds an action against the tested
 * object's owner within the LastDeath span.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionHasAssist : GDCondition
	{
		[SerializeField] bool m_ignoreActionType = false;
		[SerializeField] GDObjectSelectorSingle m_withObject;
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		[SerializeField] ActionTrackingSystem.ActionType m_actionType = ActionTrackingSystem.ActionType.DamageAssist;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			GDObject with = context.SelectObject(m_withObject);
			
			if(objectToTest != null && with != null)
			{
				GDEntrantObject victim = objectToTest.Context.Owner;
				
				// Left null when m_ignoreActionType is set, so no action type is passed to
				// FindAction; otherwise the configured type is used, DamageAssist by default.
				ActionTrackingSystem.ActionType? actionType = null;
				if(!m_ignoreActionType)
					actionType = m_actionType;
				
				GDActionTrackingComponent blameComponent = with.GetGameplayComponent<GDActionTrackingComponent>();
				if(blameComponent != null)
				{
					return blameComponent.FindAction(GDActionTrackingComponent.ActionSpanTime.LastDeath, victim, actionType) != null;
				}
			}

			// Reached when either object is missing or the 'with' object has no action tracking
			// component.
			return false;
		}
	}
}
