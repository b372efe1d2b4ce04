/*
 * A serializable base for states with a fixed duration, holding the refresh behaviour, the
 * duration in seconds, and the action lists run on expiry or on any other removal.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
    public class GDStateTimed : GDState
	{
		public enum ERefreshMode
		{
			RefreshDuration,
			/// <summary>
			/// Keeps the remaining countdown when the state is applied again.
			/// </summary>
			KeepCurrentDuration
		};

		[SerializeField]
		private GDStateTimed.ERefreshMode m_refreshBehaviour;

		[SerializeField]
		protected float m_duration = 5;

		[SerializeField]
		private GDActionArray m_onExpire;
		[SerializeField]
		private GDActionArray m_onRemoved;


		public GDStateTimed()
		{
		}

		public GDStateTimed.ERefreshMode RefreshBehaviour { get { return m_refreshBehaviour; } }
		public float Duration { get { return m_duration; } }
		public GDActionArray OnExpire { get { return m_onExpire; } }
		public GDActionArray OnRemoved { get { return m_onRemoved; } }

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStateTimedInstance(this, owner);
		}
	};
}
