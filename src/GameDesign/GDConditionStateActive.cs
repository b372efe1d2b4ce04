/*
 * Passes when the selected object's states component reports the given state as active.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionStateActive : GDCondition
	{
		[Tooltip("The object we want to test the state on")]
		[SerializeField] GDObjectSelectorSingle m_whichObject;
		
		[Tooltip("The state we want to know if is active")]
		[SerializeField] [StateNameOnly] GDState m_whichState;

		/// <summary>
		/// Used only when the object or its states component is missing: IgnoreAndReturnTrue and
		/// WarnAndReturnTrue give true, anything else gives false. An inactive state on a valid
		/// object always gives false.
		/// </summary>
		[Tooltip("The behaviour when invalid objects are being passed in")]
		[SerializeField] GDConditionInvalidBehaviour m_behaviourWhenInvalid = GDConditionInvalidBehaviour.IgnoreAndReturnFalse;

		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_whichObject);
			if(objectToTest != null)
			{
				GDStatesComponent states = objectToTest.GetGameplayComponent<GDStatesComponent>();
				if(states != null)
				{
					return states.IsStateActive(m_whichState);
				}
			}

			// property was invalid
			return m_behaviourWhenInvalid == GDConditionInvalidBehaviour.IgnoreAndReturnTrue
				|| m_behaviourWhenInvalid == GDConditionInvalidBehaviour.WarnAndReturnTrue;
		}
	}
}
