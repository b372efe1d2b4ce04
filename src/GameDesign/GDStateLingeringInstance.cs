/*
 * A timed state that eases each listed modification from its configured value back to that
 * modification's default value while countdown time remains. On every update, progress is passed
 * through the state's tween curve, and the blended value is written to the owner's modification
 * component, tagged with this state.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
	public class GDStateLingeringInstance : GDStateTimedInstance
	{
		public GDStateLingeringInstance(GDState state, GDObject owner) : base(state, owner)
		{

		}

		protected override void OnUpdate()
		{
			base.OnUpdate();

			if (m_coundownTimer > 0)
			{
				if (m_owner.Modifications != null)
				{
					GDStateLingering state = m_state as GDStateLingering;
					// Progress runs from 0 at activation to 1 at expiry; for example, a duration
					// of 4 with 1 second left gives 0.75 before the curve is applied.
					float tweenValue = 1.0f - m_coundownTimer / state.Duration;
					tweenValue = state.ModificationTween.Evaluate(tweenValue);

					int count = m_state.Modifications.Length;

					if (count > 0)
					{
						GDModificationComponent modifications = m_owner.Modifications;

						for (int i = 0; i < count; i++)
						{
							GDModificationValue modificationvalue = m_state.Modifications[i];

							float baseValue = GDModificationSetup.GetDefaultValue(modificationvalue.Modification);
						    float currentValue = Mathf.Lerp(modificationvalue.Value, baseValue, tweenValue);
							modifications.SetModificationValue(modificationvalue.Modification, currentValue, m_state);
						}
					}
				}
			}
		}
	}
}
