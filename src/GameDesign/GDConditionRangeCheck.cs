/*
 * Passes when both selected objects exist and their transform positions are strictly closer
 * together than m_range.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionRangeCheck : GDCondition
	{
		[Tooltip("The reference object to use in the distance test")]
		[SerializeField] GDObjectSelectorSingle m_referenceObject;

		[Tooltip("The target object to use in the distance test")]
		[SerializeField] GDObjectSelectorSingle m_target = GDObjectSelectorSingle.CurrentTarget;

		[Tooltip("the value to compare the count to.")]
		[SerializeField] float m_range;
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject referenceObject = context.SelectObject(m_referenceObject);
			GDObject target = context.SelectObject(m_target);

			if(referenceObject == null || target == null)
			{
				return false;
			}

			// Strict comparison: with a range of 10, a distance of exactly 10 fails, and a range
			// of 0 or less never passes.
			if(Vector3.Distance(referenceObject.transform.position, target.transform.position) < m_range)
			{
				return true;
			}

			return false;
		}
	}
}
