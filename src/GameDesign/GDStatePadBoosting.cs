/*
 * A timed state asset for pad boosting. OverrideStateDuration rewrites the asset's duration, which
 * every instance made from this asset reads.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
	public class GDStatePadBoosting : GDStateTimed
	{
		public GDStatePadBoosting()
		{
		}

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStatePadBoostingInstance(this, owner);
		}

		public void OverrideStateDuration( float duration)
		{
			m_duration = duration;
		}
	};
}
