/*
 * Passes when the given state is active on the target and the selected aggressor appears in that
 * state instance's aggressor list.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectIsAggressorOfStateActive : GDCondition
	{
		[Tooltip("The target")]
		[SerializeField] GDObjectSelectorSingle m_target = GDObjectSelectorSingle.CurrentTarget;
		
		[Tooltip("The aggressor")]
		[SerializeField] GDObjectSelectorSingle m_aggressor;
		
		[Tooltip("The state we want to know if is active")]
		[SerializeField] [StateNameOnly] GDState m_whichState;

		public override bool IsFulfilledInternal (ref GDContext context)
		{
			bool ret = false;

			GDObject target = context.SelectObject(m_target);
			if(target != null)
			{
				GDStatesComponent states = target.GetGameplayComponent<GDStatesComponent>();
				// A missing target, a missing states component or an inactive state gives false
				// without selecting the aggressor.
				if(states != null && states.IsStateActive(m_whichState))
				{
					GDObject aggressor = context.SelectObject(m_aggressor);
					GDStateInstance stateInstance = states.GetStateInstance(m_whichState);
					ret = stateInstance.AggressorList.Contains(aggressor);
				}
			}

			return ret;
		}
	}
}
