/*
 * When an AI-controlled vehicle enters the trigger, this component picks one of its configured
 * splines at random, in proportion to the weights, and gives it to the vehicle's race logic. Awake
 * copies the serialized array and sorts the copy by ascending weight. Picking and
 * AlterWeightsOnSplinesWithRouteTag both work on that sorted copy. Because the copy holds the same
 * WeightedSpline objects, weight changes also show through m_weightedSplines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDesign;

namespace Engine
{
	public class SplineDecisionComponent : MonoBehaviour
	{
        [Serializable]
        public class WeightedSpline
        {
            public AISplineComponent m_spline = null;
            public float m_weight;
        }

        [SerializeField]
        public WeightedSpline[] m_weightedSplines = null;
        WeightedSpline[] m_weightedSplinesSorted = null;

        public void Awake()
        {
            // Array.Copy of a class array copies references, so both arrays share the same
            // WeightedSpline instances.
            m_weightedSplinesSorted = new WeightedSpline[m_weightedSplines.Length];
            Array.Copy(m_weightedSplines, m_weightedSplinesSorted, m_weightedSplines.Length);
            Array.Sort(m_weightedSplinesSorted, s_weightedSplineComparer);
        }

        public void OnTriggerEnter(Collider other)
		{
			GDVehicleObject vehicle = other.gameObject.GetComponent<GDVehicleObject>();
			if (vehicle && vehicle.VehicleAI && vehicle.VehicleAI.IsAIControlled)
            {
                float totalWeight = 0f;
                for (int j = 0; j < m_weightedSplinesSorted.Length; j++)
                    totalWeight += m_weightedSplinesSorted[j].m_weight;

                // Worked pick with sorted weights 1 and 3: the total is 4. For random 2.5, the
                // first test 2.5 < 1 fails and leaves 1.5, then 1.5 < 3 picks the second spline.
                float random = UnityEngine.Random.Range(0f, totalWeight);
                // This default is the heaviest entry. It is kept when random lands exactly on
                // totalWeight or when every weight is zero, since then no `random < m_weight` test
                // succeeds.
                AISplineComponent resultingSpline = m_weightedSplinesSorted[m_weightedSplinesSorted.Length - 1].m_spline;
                for (int j = 0, jEnd = m_weightedSplinesSorted.Length; j < jEnd; j++)
                {
                    WeightedSpline weightedSpline = m_weightedSplinesSorted[j];
                    if (random < weightedSpline.m_weight)
                    {
                        resultingSpline = weightedSpline.m_spline;
                        break;
                    }
                    random -= weightedSpline.m_weight;
                }

                // Only race logic receives the chosen spline; vehicles running other AI logic are
                // left unchanged.
                VehicleAILogicRace racingLogic = vehicle.VehicleAI.AILogic as VehicleAILogicRace;
				if (racingLogic != null)
					racingLogic.CurrentSpline = resultingSpline;
			}
		}

        private class WeightedSplineComparer : IComparer<WeightedSpline>
        {
            public int Compare(WeightedSpline weightedSpline1, WeightedSpline weightedSpline2)
            {
                // Orders ascending by weight, so the last element of the sorted array has the
                // largest weight.
                return weightedSpline1.m_weight > weightedSpline2.m_weight ? 1 : weightedSpline1.m_weight == weightedSpline2.m_weight ? 0 : -1;
            }
        }

        private static WeightedSplineComparer s_weightedSplineComparer = new WeightedSplineComparer();

        /// <summary>
        /// Splines are matched by RouteTag and null entries are skipped. The array is not
        /// re-sorted, which leaves pick probabilities unchanged but means the fallback entry may no
        /// longer be the heaviest.
        /// </summary>
        public void AlterWeightsOnSplinesWithRouteTag(string routeTag, float weight)
        {
            for (int j = 0, jEnd = m_weightedSplinesSorted.Length; j < jEnd; j++)
            {
                WeightedSpline weightedSpline = m_weightedSplinesSorted[j];
                if (weightedSpline.m_spline != null && weightedSpline.m_spline.RouteTag == routeTag)
                    weightedSpline.m_weight = weight;
            }
        }
	}
}
