/*
 * A timed state asset for track boosting. OverrideStateDuration rewrites the asset's duration,
 * which every instance made from this asset reads.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
	public class GDStateTrackBoosting : GDStateTimed
	{
		public GDStateTrackBoosting()
		{
		}

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStateTrackBoostingInstance(this, owner);
		}

		public void OverrideStateDuration( float duration)
		{
			m_duration = duration;
		}
	}
}
