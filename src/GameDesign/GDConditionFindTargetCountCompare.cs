/*
 * Decides whether one area target count compares as configured against a second one. Each
 * ShapeCompare describes one area. shapeCount places that area's GDShape from a selected object
 * and an optional direction, collects matching objects into a list borrowed from GDModule, filters
 * them and returns how many remain. The shape's own operators then transform that count.
 * IsFulfilledInternal can further combine the second count with the first before TestCount
 * compares them, and DebugDraw places and draws both shapes.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	/// <summary>
	/// Find Target Count for Shape 01 then do some arbitrary operation on it and compare it to the results of Shape 02
	/// </summary>
	public class GDConditionFindTargetCountCompare : GDCondition
	{
		/// <summary>
		/// Settings for one counted area; m_AOE is overwritten whenever a center object or a valid
		/// direction is found, and otherwise keeps its previous position and direction.
		/// </summary>
		[System.Serializable] public class ShapeCompare
		{
			[Tooltip("The object to center the lookup AOE on.")]
			[SerializeField] public GDObjectSelectorSingle m_centerOn;
			
			[Tooltip("The area that delimits where to look for targets")]
			[SerializeField] public GDShape m_AOE = new GDShape();

			[Tooltip("The direction of the AOE. Required if the AOE isn't a sphere.")]
			[SerializeField] public GDDirection m_direction;

			[Tooltip("The object to use in the findability tests")]
			[SerializeField] public GDObjectSelectorSingle m_referenceObject;

			[Tooltip("Optional filter to filter out relevant targets.")]
			[SerializeField] public GDObjectFilter m_filter;

			[Tooltip("Equations applied to target count.")]
			[SerializeField] public GDOperatorArray m_countOperators;
		}
		
		// shape comparison allow result of Shape 01 to further be adjusted by an arbitrary operation
		[Tooltip("Counts all targets within AOE shape.")]
		[SerializeField] ShapeCompare m_shape01Count = new ShapeCompare();
	
		[Tooltip("Further alter the result from shape 02 by the result of shape 01 before comparing.")]
		[SerializeField] GDOperatorType m_byShape01Count = 0;

		[Tooltip("The comparison operator between the counts of Shape 01 and Shape 02.")]
		[SerializeField] GDComparator m_is = GDComparator.GreaterThan;

		[Tooltip("Counts all targets within AOE shape.")]
		[SerializeField] ShapeCompare m_shape02Count = new ShapeCompare();

		bool m_result = false;

		[SerializeField] [EnumFlags] GDObjectType m_objectTypes = GDObjectType.Vehicle | GDObjectType.Deployable;

		public override void OnEnable()
		{
			base.OnEnable ();
		}

		public override bool IsFulfilledInternal (ref GDContext context)
		{
			// Each raw count passes through its own shape's operator array first, so both sides
			// are already transformed when the cross-shape step below runs.
			float count01 = m_shape01Count.m_countOperators.Perform(shapeCount(ref context, m_shape01Count));
			float count02 = m_shape02Count.m_countOperators.Perform(shapeCount(ref context, m_shape02Count));

			// Operator type 0 skips this step; otherwise count02 becomes the operator applied with
			// count02 as the first operand and count01 as the second.
			if(m_byShape01Count != 0)
			{
				count02 = GDOperator.Perform(m_byShape01Count, count02, count01);
			}

			// Reads as count01 m_is count02; with the default GreaterThan, counts of 4 and 3 pass
			// while 3 and 3 fail.
			m_result = TestCount(m_is, count01, count02);

			return m_result;
		}

		/// <summary>
		/// Returns the count as a float so it can feed the operator array directly; the center
		/// object's forward is used first, and an explicit direction replaces it only when
		/// GetDirection reports success.
		/// </summary>
		float shapeCount(ref GDContext context, ShapeCompare shape)
		{
			int count = 0;
			
			GDObject centerOn = context.SelectObject(shape.m_centerOn);
			if(centerOn != null)
			{
				shape.m_AOE.Position = centerOn.CachedPosition;
				shape.m_AOE.Direction = centerOn.CachedForward;
			}

			if(shape.m_direction != null)
			{
				bool ok = false;
				Vector3 direction = shape.m_direction.GetDirection(ref context, out ok);
				if(ok) { shape.m_AOE.Direction = direction; }
			}

			GDModule gdModule = GDModule.Instance();
			var aoeTargets = gdModule.AcquireGDObjectList(8);
			GDObject referenceObject = context.SelectObject(shape.m_referenceObject);
			// Both shapes search with the same m_objectTypes mask.
			GDObjectFinder.FindObjectsInShape(aoeTargets, shape.m_AOE, m_objectTypes, null, referenceObject);

			// apply filter if provided
			if(shape.m_filter != null)
			{
				shape.m_filter.ApplyFilter(aoeTargets, ref context);
			}

			// The count is copied out before the list goes back to GDModule, so nothing reads the
			// list after release.
			count = aoeTargets.Count;

			gdModule.ReleaseGDObjectList(aoeTargets);

			return count;
		}

		/// <summary>
		/// The Is operator lets us determine what the comparison between exceeding or falling below an arbitrary integer value
		/// defines a caller's condition as being true or false
		/// </summary>
		bool TestCount(GDComparator comparator, float Count01, float Count02)
		{
			// Floats are compared exactly, and any comparator not listed yields false.
			switch(comparator)
			{
				case GDComparator.EqualTo: 				 return Count01 == Count02;
				case GDComparator.NotEqualTo: 			 return Count01 != Count02;
				case GDComparator.GreaterThan: 			 return Count01 > Count02;
				case GDComparator.LessThan: 			 return Count01 < Count02;
				case GDComparator.GreaterOrEqualTo: 	 return Count01 >= Count02;
				case GDComparator.LessOrEqualTo: 		 return Count01 <= Count02;
				default: 								 return false;
			}
		}

		public override void DebugDraw (ref GDContext context)
		{
			base.DebugDraw (ref context);

			drawShape(ref context, m_shape01Count);
			drawShape(ref context, m_shape02Count);
		}

		/// <summary>
		/// Unlike shapeCount, the direction override applies only when a center object exists, and
		/// the shape is drawn at its last position when none is found.
		/// </summary>
		void drawShape(ref GDContext context, ShapeCompare shape)
		{
			GDObject centerOn = context.SelectObject(shape.m_centerOn);
			if(centerOn != null)
			{
				shape.m_AOE.Position = centerOn.CachedPosition;
				shape.m_AOE.Direction = centerOn.CachedForward;

				if(shape.m_direction != null)
				{
					bool ok = false;
					Vector3 direction = shape.m_direction.GetDirection(ref context, out ok);
					if(ok) { shape.m_AOE.Direction = direction; }
				}
			}
			
			shape.m_AOE.Draw();
		}
	}
}
