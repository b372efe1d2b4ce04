/*
 * Serializable settings for a stacking state: stack lifetime in seconds, whether only the newest
 * stack's timer counts, whether each source holds at most one stack, and a stack cap.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
	public class GDStateStack : GDState
	{
		[SerializeField]
		protected bool m_sharedTimer;
		[SerializeField]
		protected bool m_oneStackPerSource;
		[SerializeField]
		protected float m_duration = 5;
		/// <summary>
		/// A value of -1 means no cap, as AddStack checks.
		/// </summary>
		[SerializeField]
		protected int m_maxStacks = -1;


		public GDStateStack()
		{
		}

		public float Duration { get { return m_duration; } }
		public bool	SharedTimer { get { return m_sharedTimer; } }
		public bool OneStackPerSource { get { return m_oneStackPerSource; } }
		public int MaxStacks { get { return m_maxStacks; } }

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStateStackInstance(this, owner);
		}
	}
}
