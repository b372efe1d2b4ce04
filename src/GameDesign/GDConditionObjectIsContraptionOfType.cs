/*
 * Passes when the selected object is a contraption whose asset equals m_type.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionObjectIsContraptionOfType : GDCondition
	{
		[SerializeField] GDObjectSelectorSingle m_objectToTest = GDObjectSelectorSingle.CurrentTarget;
		
		[SerializeField] GDContraption m_type;

		/// <summary>
		/// Used only when the object is missing or is not a contraption: IgnoreAndReturnTrue and
		/// WarnAndReturnTrue give true, any other value gives false. A contraption of another type
		/// always gives false.
		/// </summary>
		[Tooltip("The behaviour when invalid objects are being passed in")]
		[SerializeField] GDConditionInvalidBehaviour m_behaviourWhenInvalid;
		
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject objectToTest = context.SelectObject(m_objectToTest);
			if(objectToTest != null)
			{
				GDContraptionObject contraption = objectToTest as GDContraptionObject;
				if(contraption != null)
				{
					return contraption.ContraptionAsset == m_type;
				}
			}

			// property was invalid
			return m_behaviourWhenInvalid == GDConditionInvalidBehaviour.IgnoreAndReturnTrue
				|| m_behaviourWhenInvalid == GDConditionInvalidBehaviour.WarnAndReturnTrue;
		}
	}
}
