/*
 * Passes when any bit of the configured flag, CriticalHit by default, is set in the context's
 * flags.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionFlagSet : GDCondition
	{
		
		[SerializeField] GDContextFlag m_flag = GDContextFlag.CriticalHit;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			return (context.Flags & m_flag) != 0;
		}
	}
}
