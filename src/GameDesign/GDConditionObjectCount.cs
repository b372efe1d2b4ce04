/*
 * Counts a selected set of objects, owned objects by default, after an optional filter, and
 * compares that count with m_count.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;
	using System.Collections.Generic;

	public class GDConditionObjectCount : GDCondition
	{
		[Tooltip("The objects to count")]
		[SerializeField] GDObjectSelectorAny m_objects = GDObjectSelectorAny.OwnedObjects;

		[Tooltip("The operator between the number of object and 'Count'")]
		[SerializeField] GDComparator m_targetCountIs = GDComparator.GreaterThan;

		[Tooltip("the value to compare the count to.")]
		[SerializeField] int m_count;

		[Tooltip("The filter to apply to the objects before counting")]
		[SerializeField] GDObjectFilter m_filter;

		/// <summary>
		/// This method applies the filter(If there is one) to the set of objects and
		/// returns the result of the comparaison.
		/// </summary>
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			List<GDObject> selectedObjects = context.SelectObjects(m_objects);
			if(m_filter != null)
			{
				// The filter works on the selected list itself, so the count taken below already
				// excludes the removed objects.
				m_filter.ApplyFilter(selectedObjects, ref context);
			}

			int targetCount = selectedObjects.Count;

			// The list goes back to the context once its count is read, and nothing below touches
			// it.
			context.ReleaseSelectedObjects(selectedObjects);

			// Example: with m_count 0 and GreaterThan, one remaining object passes and none fails;
			// an unlisted comparator yields false.
			switch(m_targetCountIs)
			{
				case GDComparator.EqualTo: 				 return  targetCount == m_count;
				case GDComparator.NotEqualTo: 			 return  targetCount != m_count;
				case GDComparator.GreaterThan: 			 return  targetCount >  m_count;
				case GDComparator.LessThan: 			 return  targetCount <  m_count;
				case GDComparator.GreaterOrEqualTo: 	 return  targetCount >= m_count;
				case GDComparator.LessOrEqualTo: 		 return  targetCount <= m_count;
				default: 								 return false;
			}
		}
	}
}
