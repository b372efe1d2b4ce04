/*
 * The slave side of a linked pair. The aggressor at activation is recorded as master and exposed
 * through Master, which the master instance checks after applying this state. Each tick runs the
 * tick actions with the master as aggressor. The slave clears itself when the master is missing or
 * invalid. Removing the slave also removes the master state from its master, unless the removal
 * context's aggressor is that master.
 */
namespace GameDesign
{
	using UnityEngine;

	public class GDStateLinkedSlaveInstance : GDStateInstance
	{
		private GDStateLinkedSlave m_stateAsset;
		private GDObject m_master;

		public GDStateLinkedSlaveInstance(GDState state, GDObject owner) : base(state, owner)
		{
			m_stateAsset = state as GDStateLinkedSlave;
		}

		public GDObject Master { get { return m_master; } }

		protected override void OnActivate(ref GDContext context)
		{
			base.OnActivate(ref context);

			m_master = context.CurrentAggressor;
			if (m_master == null || m_master.IsValid == false)
			{
			    GDContext stateContext = m_owner.Context;
				m_owner.DeactivateState(m_state, GDRemoveStateMode.Clear, GDRemoteAffectMode.LocalAffectsLocal, ref stateContext);
			}
		}

		protected override void OnRefresh(ref GDContext context)
		{
			base.OnRefresh(ref context);

			GDObject master = context.CurrentAggressor;
			if (master != null && master != m_master)
			{
				if (m_master != null)
				{
					// Only local-affects-local and remote-affects-local modes are used when
					// releasing a previous master.
					m_master.DeactivateState(m_stateAsset.MasterState, GDRemoveStateMode.Gameplay, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal, ref context);
				}
				m_master = master;
			}
		}

		protected override void OnTick()
		{
			if (m_master == null || m_master.IsValid == false)
			{
			    GDContext context = m_owner.Context;
				m_owner.DeactivateState(m_state, GDRemoveStateMode.Clear, GDRemoteAffectMode.LocalAffectsLocal, ref context);
			}
			else
			{
			    GDContext context = m_owner.Context;
				context.CurrentAggressor = m_master;

				m_state.Tick.Execute(ref context);
			}
		}

		protected override void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
		{
			// This is skipped when the master itself is the aggressor of this removal, so removal
			// is not sent back to it.
			if (m_master != null && context.CurrentAggressor != m_master)
			{
				m_master.DeactivateState(m_stateAsset.MasterState, GDRemoveStateMode.Gameplay, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal, ref context);
			}

			base.OnDeactivate(removeMode, ref context);
		}
	}
}
