/*
 * The master side of a linked pair. On activation, the current target becomes the slave and
 * receives the asset's slave state. Each tick then runs the tick actions with the last aggressor
 * as aggressor and the slave as target. If the slave is missing or invalid, or its slave instance
 * does not name this owner as master, the master clears itself locally. A refresh with a new
 * target, and also deactivation, removes the slave state from the current slave.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDStateLinkedMasterInstance : GDStateInstance
	{
		private GDStateLinkedMaster m_stateAsset;
		private GDObject m_slave;

		public GDStateLinkedMasterInstance(GDState state, GDObject owner) : base(state, owner)
		{
			m_stateAsset = state as GDStateLinkedMaster;
		}

		protected override void OnActivate(ref GDContext context)
		{
			base.OnActivate(ref context);
			// The target at activation becomes the slave. With no valid target, the state removes
			// itself in Clear mode.
			m_slave = context.CurrentTarget;
			if (m_slave == null || m_slave.IsValid == false)
			{
			    GDContext stateContext = m_owner.Context;
				m_owner.DeactivateState(m_state, GDRemoveStateMode.Clear, GDRemoteAffectMode.LocalAffectsLocal, ref stateContext);
			}
			else
			{
				ApplySlaveState(ref context);
			}
		}

		protected override void OnRefresh(ref GDContext context)
		{
			base.OnRefresh(ref context);

			GDObject slave = context.CurrentTarget;
			// Retargeting happens only when a different, non-null target arrives. The old slave
			// loses its slave state across all four affect modes before the new slave receives it.
			if (slave != null && slave != m_slave)
			{
				if (m_slave != null)
				{
					m_slave.DeactivateState(m_stateAsset.SlaveState, GDRemoveStateMode.Gameplay, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal | GDRemoteAffectMode.LocalAffectsRemote | GDRemoteAffectMode.RemoteAffectsRemote, ref context);
				}
				m_slave = slave;
				ApplySlaveState(ref context);
			}
		}

		protected override void OnTick()
		{
			if (m_slave == null || m_slave.IsValid == false)
			{
			    GDContext context = m_owner.Context;
				m_owner.DeactivateState(m_state, GDRemoveStateMode.Clear, GDRemoteAffectMode.LocalAffectsLocal, ref context);
			}
			else
			{
			    GDContext context = m_owner.Context;
				// Tick actions see the last aggressor as aggressor and the slave as target.
				context.CurrentAggressor = LastAggressor;
				context.CurrentTarget = m_slave;

				m_state.Tick.Execute(ref context);
			}
		}

		protected override void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
		{
			if (m_slave != null)
			{
				m_slave.DeactivateState(m_stateAsset.SlaveState, GDRemoveStateMode.Gameplay, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal | GDRemoteAffectMode.LocalAffectsRemote | GDRemoteAffectMode.RemoteAffectsRemote, ref context);
			}

			base.OnDeactivate(removeMode, ref context);
		}

		private void ApplySlaveState(ref GDContext context)
		{
			m_slave.ActivateState(m_stateAsset.SlaveState, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal | GDRemoteAffectMode.LocalAffectsRemote | GDRemoteAffectMode.RemoteAffectsRemote, ref context, null, null);
			
			// Check state is actually active
			bool stateIsActive = false;
			GDStatesComponent states = m_slave.GetGameplayComponent<GDStatesComponent>();
			if (states != null)
			{
				GDStateLinkedSlaveInstance state = states.GetStateInstance(m_stateAsset.SlaveState) as GDStateLinkedSlaveInstance;
				// The slave may refuse activation, or its instance may belong to another master,
				// so its Master is compared with this owner.
				if (state != null && state.Master == this.m_owner)
				{
					stateIsActive = true;
				}
			}

			// If not then exit the master which might also exit us
			if (stateIsActive == false)
			{
			    GDContext stateContext = m_owner.Context;
				m_owner.DeactivateState(m_state, GDRemoveStateMode.Clear, GDRemoteAffectMode.LocalAffectsLocal, ref stateContext);
			}
		}
	}
}
