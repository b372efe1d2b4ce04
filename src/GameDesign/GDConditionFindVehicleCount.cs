/*
 * Counts vehicles inside an area and compares that count with a fixed value. The shape is placed
 * from a selected object and an optional direction, and vehicles are gathered into a list borrowed
 * from GDModule. An optional filter removes some of them. The remaining count can be written to
 * Self's register before TestCount compares it with m_count, and DebugDraw places the shape the
 * same way and draws it.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionFindVehicleCount : GDCondition
	{
		[Tooltip("The object to centre the lookup AOE on.")]
		[SerializeField] GDObjectSelectorSingle m_centerOn;
		

		[Tooltip("Optional filter to filter out relevant targets.")]
		[SerializeField] GDObjectFilter m_filter;


		[Tooltip("The area that delimits where to look for targets")]
		[SerializeField] GDShape m_AOE = new GDShape();

		[Tooltip("The direction of the AOE. Required if the AOE isn't a sphere.")]
		[SerializeField] GDDirection m_direction;

		[Tooltip("The object to use in the findability tests")]
		[SerializeField] GDObjectSelectorSingle m_referenceObject;
		
		[Tooltip("The value the target count is compared to")]
		[SerializeField] int m_count;

		[Tooltip("The comparison operator between the target count and 'Count'")]
		[SerializeField] GDComparator m_targetCountIs = GDComparator.GreaterThan;
		
		/// <summary>
		/// An empty name turns the register write off.
		/// </summary>
		[Tooltip("Optional: output the value to Self's value register to be read by other systems")]
		[SerializeField] string m_storeValueInRegister = string.Empty;

		public override bool IsFulfilledInternal (ref GDContext context)
		{
			GDObject centerOn = context.SelectObject(m_centerOn);
			if(centerOn != null)
			{
				m_AOE.Position = centerOn.CachedPosition;
				m_AOE.Direction = centerOn.CachedForward;
			}

			if(m_direction != null)
			{
				bool ok = false;
				Vector3 direction = m_direction.GetDirection(ref context, out ok);
				if(ok)	{ m_AOE.Direction = direction; }
			}

			
			//get objects belonging to the relation player in shape
			GDModule gdModule = GDModule.Instance();
			var aoeTargets = gdModule.AcquireGDObjectList(10);
			GDObject referenceObject = context.SelectObject(m_referenceObject);
			// The search takes no object type mask and looks only for vehicles.
			GDObjectFinder.FindVehiclesInShape(aoeTargets, m_AOE, null, referenceObject);
			
			// apply filter if provided
			if(m_filter != null)
			{
				m_filter.ApplyFilter(aoeTargets, ref context);
			}

			//Output the value to Self's value register (if a register name has been set) this value can then be read by other systems
			if(m_storeValueInRegister.Length > 0)
			{
				// The register gets the count after filtering, and it is written whether or not
				// the comparison passes.
				context.Self.SetRegisterValue(m_storeValueInRegister, aoeTargets.Count);
			}
			
			// Read before the list is released back to GDModule.
			bool ret = TestCount(aoeTargets.Count);

			gdModule.ReleaseGDObjectList(aoeTargets);

			return ret;
		}

		/// <summary>
		/// Example: with m_count 2 and GreaterThan, 3 vehicles pass and 2 fail; an unlisted
		/// comparator yields false.
		/// </summary>
		bool TestCount(int targetCount)
		{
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

		public override void DebugDraw (ref GDContext context)
		{
			base.DebugDraw (ref context);
		
			GDObject centerOn = context.SelectObject(m_centerOn);
			if(centerOn != null)
			{
				m_AOE.Position = centerOn.CachedPosition;
				m_AOE.Direction = centerOn.CachedForward;

				// The direction override applies only when a center object was found; otherwise
				// the shape is drawn where it last was.
				if(m_direction != null)
				{
					bool ok = false;
					Vector3 direction = m_direction.GetDirection(ref context, out ok);
					if(ok)	{ m_AOE.Direction = direction; }
				}
			}
			
			m_AOE.Draw();
		}
	}
}
