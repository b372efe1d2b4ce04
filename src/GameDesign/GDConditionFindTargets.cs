/*
 * Evaluates nested conditions against the objects found inside an area. IsFulfilledInternal places
 * the shape on a center object and gathers objects of the configured types into a borrowed list,
 * which it filters and installs as context.Targets. It then runs the global condition and, for
 * each target with context.CurrentTarget set, the per-target condition, combining the results by
 * m_operator. The caller's Targets and CurrentTarget are restored before returning, so nested
 * conditions see the found set only during this call.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;
	using System.Collections.Generic;

	public class GDConditionFindTargets : GDCondition
	{
		/// <summary>
		/// Or passes if the global condition or any one target passes; And passes only if the
		/// global condition and every target pass.
		/// </summary>
		public enum Operator
		{
			And,
			Or,
		}
		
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

		[SerializeField] [EnumFlags] GDObjectType m_objectTypes = GDObjectType.Vehicle | GDObjectType.Deployable;
		[SerializeField] [ExtendedArrayColour(0xFFF8CC)] GDConditionArray m_globalCondition		= new GDConditionArray(0);
		[SerializeField] Operator m_operator = Operator.Or;
		[SerializeField] [ExtendedArrayColour(0xFFF8CC)] GDConditionArray m_conditionForEachTarget	= new GDConditionArray(0);
		
		public override bool IsFulfilledInternal (ref GDContext context)
		{
			// Saved so the context can be handed back unchanged; the single exit below restores
			// both.
			List<GDObject> prevTargets = context.Targets;
			GDObject prevCurrentTarget = context.CurrentTarget;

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
			GDObjectFinder.FindObjectsInShape(aoeTargets, m_AOE, m_objectTypes, null, referenceObject);

			// apply filter if provided
			if(m_filter != null)
			{
				m_filter.ApplyFilter(aoeTargets, ref context);
			}
			
			// Makes the found set visible to both nested condition arrays.
			context.Targets = aoeTargets;

			//Test condition for each lead to start effects
			bool res = false;
			if(m_operator == Operator.Or)
			{
				if(m_globalCondition.AreFulfilled(ref context))
				{
					res = true;
				}
				else
				{
					// Only reached when the global condition fails; stops at the first passing
					// target, and an empty list leaves the result false.
					for(int i = 0; i < aoeTargets.Count; ++i)
					{
						context.CurrentTarget = aoeTargets[i];

						if(m_conditionForEachTarget.AreFulfilled(ref context))
						{
							res = true;
							break;
						}
					}
				}
			}
			else
			{
				// Starts true so an empty target list passes once the global condition holds; the
				// first failing target ends the loop.
				res = true;
				if(!m_globalCondition.AreFulfilled(ref context))
				{
					res = false;
				}
				else
				{
					for(int i = 0; i < aoeTargets.Count; ++i)
					{
						context.CurrentTarget = aoeTargets[i];
						
						if(!m_conditionForEachTarget.AreFulfilled(ref context))
						{
							res = false;
							break;
						}
					}
				}
			}

			// The list is released while context.Targets still refers to it, then the previous
			// targets are put back before returning.
			gdModule.ReleaseGDObjectList(aoeTargets);
			context.CurrentTarget = prevCurrentTarget;
			context.Targets = prevTargets;
			return res;
		}

		public override void DebugDraw (ref GDContext context)
		{
			base.DebugDraw (ref context);
			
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

			m_AOE.Draw();

			if(m_filter != null)
			{
				m_filter.DebugDraw(ref context);
			}
		
			if(m_globalCondition != null)
			{
				m_globalCondition.DebugDraw(ref context);
			}

			if(m_conditionForEachTarget != null)
			{
				m_conditionForEachTarget.DebugDraw(ref context);
			}
		}
	}
}
