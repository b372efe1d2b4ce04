using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// The states active on an object. A state applied while active is refreshed; each frame the
    /// active states are updated (and ticked at the tick interval), and each physics step they run
    /// their physics-step actions, until they are deactivated. The object adds this component to
    /// itself when it wakes, and <see cref="GDModule"/> drives it through
    /// <see cref="GDObject.UpdateStates"/> and <see cref="GDObject.PhysicalTickStates"/>.
    /// </summary>
    public class GDStatesComponent : GDComponent
    {
        /// <summary>
        /// An active state and the callback of its applier for when it stops.
        /// </summary>
        private class ActiveState
        {
            public GDStateInstance Instance;
            public GDAction OnStops;
            public GDContext StopsContext;
        }

        private readonly List<ActiveState> m_activeStates = new List<ActiveState>();
        private readonly List<ActiveState> m_updateList = new List<ActiveState>();

        public bool IsStateActive(GDState state)
        {
            return FindActiveState(state) != null;
        }

        /// <summary>
        /// The running instance of the state, or null when the state is not active.
        /// </summary>
        public GDStateInstance GetStateInstance(GDState state)
        {
            ActiveState activeState = FindActiveState(state);
            return activeState != null ? activeState.Instance : null;
        }

        /// <summary>
        /// Activates the state with the context of its application, or refreshes it when it is
        /// active already. When the state is active afterwards, onApplied runs on the context with
        /// this object as target, and onStops is kept (the latest applier's replaces an earlier
        /// one) to run when the state stops.
        /// </summary>
        public void ActivateState(GDState state, ref GDContext context, GDAction onApplied, GDAction onStops)
        {
            ActiveState activeState = FindActiveState(state);
            if (activeState != null)
            {
                activeState.Instance.Refresh(ref context);
            }
            else
            {
                activeState = new ActiveState();
                activeState.Instance = state.CreateInstance(m_self);
                // Listed before activation, so that a state ending itself while it activates is
                // found and removed.
                m_activeStates.Add(activeState);
                activeState.Instance.Activate(ref context);
            }

            if (!m_activeStates.Contains(activeState))
            {
                return;
            }
            if (onStops != null)
            {
                activeState.OnStops = onStops;
                activeState.StopsContext = context;
                activeState.StopsContext.CurrentTarget = m_self;
            }
            if (onApplied != null)
            {
                GDContext appliedContext = context;
                appliedContext.CurrentTarget = m_self;
                onApplied.Execute(ref appliedContext);
            }
        }

        /// <summary>
        /// Deactivates the state when it is active. It is taken off the list first, so what its
        /// deactivation does (such as ending the other side of a link, which ends this one in turn)
        /// does not reach it again. The applier's onStops then runs with the object removing the
        /// state (the context's Self) as aggressor.
        /// </summary>
        public void DeactivateState(GDState state, GDRemoveStateMode removeMode, ref GDContext context)
        {
            ActiveState activeState = FindActiveState(state);
            if (activeState == null)
            {
                return;
            }
            m_activeStates.Remove(activeState);
            activeState.Instance.Deactivate(removeMode, ref context);
            if (activeState.OnStops != null)
            {
                GDContext stopsContext = activeState.StopsContext;
                stopsContext.CurrentAggressor = context.Self;
                activeState.OnStops.Execute(ref stopsContext);
            }
        }

        public void DeactivateStateType(GDStateType type, GDRemoveStateMode removeMode, ref GDContext context)
        {
            // A list of its own: the deactivations may run while the states are being updated.
            List<ActiveState> activeStates = new List<ActiveState>(m_activeStates);
            for (int i = 0; i < activeStates.Count; ++i)
            {
                GDState state = activeStates[i].Instance.State;
                if (state.Type == type)
                {
                    DeactivateState(state, removeMode, ref context);
                }
            }
        }

        /// <summary>
        /// The frame's update of the states active at its start; one that another's update ended
        /// is skipped, one activated meanwhile starts next frame.
        /// </summary>
        public void UpdateStates()
        {
            m_updateList.Clear();
            m_updateList.AddRange(m_activeStates);
            for (int i = 0; i < m_updateList.Count; ++i)
            {
                if (m_activeStates.Contains(m_updateList[i]))
                {
                    m_updateList[i].Instance.Update();
                }
            }
            m_updateList.Clear();
        }

        /// <summary>
        /// The physics step of the active states, as <see cref="UpdateStates"/> does the frame's.
        /// </summary>
        public void PhysicalTickStates()
        {
            m_updateList.Clear();
            m_updateList.AddRange(m_activeStates);
            for (int i = 0; i < m_updateList.Count; ++i)
            {
                if (m_activeStates.Contains(m_updateList[i]))
                {
                    m_updateList[i].Instance.PhysicalTick();
                }
            }
            m_updateList.Clear();
        }

        private ActiveState FindActiveState(GDState state)
        {
            for (int i = 0; i < m_activeStates.Count; ++i)
            {
                if (m_activeStates[i].Instance.State == state)
                {
                    return m_activeStates[i];
                }
            }
            return null;
        }
    }
}
