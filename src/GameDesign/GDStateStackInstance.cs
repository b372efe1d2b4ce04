/*
 * Tracks stacks of a state, each with its own countdown and instigator. Activation and refresh
 * each add one through AddStack, and the aggressor list is rebuilt from the stacks on every
 * change. Updates tick timers only when the asset duration is positive, and the state expires
 * itself once no stacks remain.
 */
namespace GameDesign
{
	using System.Collections.Generic;
	using UnityEngine;

	public class GDStateStackInstance : GDStateInstance
	{
		public class Stack
		{
			public float m_timer;
			public GDObject m_instigator;
		}

		private List<Stack> m_stacks = new List<Stack>();

		public GDStateStackInstance(GDState state, GDObject owner) : base(state, owner)
		{

		}

		public int StackCount { get { return m_stacks.Count; } }

		protected override void OnActivate(ref GDContext context)
		{
			base.OnActivate(ref context);
			AddStack(context.CurrentAggressor);

		}

		protected override void OnRefresh(ref GDContext context)
		{
			base.OnRefresh(ref context);

			AddStack(context.CurrentAggressor);
		}

		protected override void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
		{
			base.OnDeactivate(removeMode, ref context);			
			m_stacks.Clear();
			UpdateAggressorList();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();

			int count = StackCount;
			float deltatime = Time.deltaTime;
			var stateStack = m_state as GDStateStack;

			if (stateStack.Duration > 0)
			{
				// With a shared timer, only the newest stack counts down, and its expiry clears
				// every stack at once.
				if (stateStack.SharedTimer && count > 0)
				{
					m_stacks[count - 1].m_timer -= deltatime;
					if (m_stacks[count - 1].m_timer <= 0)
					{
						m_stacks.Clear();
						UpdateAggressorList();
					}
				}
				else
				{
					for (int i = 0; i < StackCount; ++i)
					{
						m_stacks[i].m_timer -= deltatime;
						if (m_stacks[i].m_timer <= 0)
						{
							m_stacks.RemoveAt(i);
							// Stepping back after RemoveAt keeps the following stack from being
							// skipped.
							i--;
							UpdateAggressorList();
						}
					}
				}
			}

			// With a duration of zero or less, stacks never time out. With MaxStacks 0, no stack
			// is ever added and the state expires on its first update.
			if (StackCount <= 0)
			{
                GDContext context = m_owner.Context;
				context.CurrentAggressor = this.LastAggressor;

				m_owner.DeactivateState(m_state, GDRemoveStateMode.Expired, GameDesign.GDConstants.DefaultRemoteAffectMode, ref context);
			}
		}

		public void AddStack(GDObject instigator)
		{
			var stateStack = m_state as GDStateStack;
			var stackCount = StackCount;

			// A repeat source only restarts its existing stack's timer and never counts against
			// MaxStacks.
			if (stateStack.OneStackPerSource)
			{
				for (int i = 0; i < stackCount; ++i)
				{
					Stack stack = m_stacks[i];
					if (stack.m_instigator == instigator)
					{
						stack.m_timer = stateStack.Duration;
						return;
					}
				}
			}

			// Beyond the cap the new stack is dropped; for example, MaxStacks 3 with 3 stacks
			// ignores the call.
			if (stateStack.MaxStacks == -1 || stateStack.MaxStacks > StackCount)
			{
				Stack stack = new Stack();
				stack.m_timer = stateStack.Duration;
				stack.m_instigator = instigator;
				m_stacks.Add(stack);
				UpdateAggressorList();
			}
		}

		public void UpdateAggressorList()
		{
			var list = this.AggressorList;
			list.Clear();
			var count = StackCount;
			for (int i = 0; i < count; ++i)
			{
				Stack stack = m_stacks[i];
				list.Add(stack.m_instigator);
			}
		}
	}
}
