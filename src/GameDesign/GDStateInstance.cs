using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A state as it runs on one object: the object's <see cref="GDStatesComponent"/> activates it,
    /// refreshes it when it is applied again, updates it each frame, ticks it every
    /// <see cref="GDConstants.TickInterval"/>, runs its physics-step actions and deactivates it.
    /// The base behaviour runs the asset's actions on the owner's context, with the last aggressor
    /// as aggressor, and holds the asset's modifications on the owner while active.
    /// </summary>
    public class GDStateInstance
    {
        protected GDState m_state;
        protected GDObject m_owner;
        protected bool m_isActive;

        /// <summary>
        /// The aggressor of the application that activated the state.
        /// </summary>
        protected GDObject m_initialAggressor;

        private GDObject m_lastAggressor;
        private readonly List<GDObject> m_aggressorList = new List<GDObject>();
        private float m_tickCountdownTimer;

        public GDStateInstance(GDState state, GDObject owner)
        {
            m_state = state;
            m_owner = owner;
        }

        public GDState State { get { return m_state; } }

        /// <summary>
        /// The aggressor of the latest application (activation or refresh).
        /// </summary>
        public GDObject LastAggressor { get { return m_lastAggressor; } }

        /// <summary>
        /// The objects responsible for the state: the aggressor that activated it (states of
        /// several applications, such as stacks, list the aggressor of each).
        /// </summary>
        public List<GDObject> AggressorList { get { return m_aggressorList; } }

        /// <summary>
        /// The part of the state's course still to run: 1 while a state without a duration is
        /// active, 0 when inactive.
        /// </summary>
        public virtual float DurationTween { get { return m_isActive ? 1.0f : 0.0f; } }

        public void Activate(ref GDContext context)
        {
            OnActivate(ref context);
        }

        public void Refresh(ref GDContext context)
        {
            OnRefresh(ref context);
        }

        public void Deactivate(GDRemoveStateMode removeMode, ref GDContext context)
        {
            OnDeactivate(removeMode, ref context);
        }

        /// <summary>
        /// The frame's update, then the tick when the tick interval has passed since the last one
        /// (the activation counting as one).
        /// </summary>
        public void Update()
        {
            if (!m_isActive)
            {
                return;
            }
            OnUpdate();
            if (!m_isActive)
            {
                return;
            }
            m_tickCountdownTimer -= Time.deltaTime;
            if (m_tickCountdownTimer <= 0.0f)
            {
                // Adding the interval rather than resetting it keeps the average rate steady.
                m_tickCountdownTimer += GDConstants.TickInterval;
                OnTick();
            }
        }

        /// <summary>
        /// The physics step: runs the asset's physics-step actions.
        /// </summary>
        public void PhysicalTick()
        {
            if (m_isActive)
            {
                GDContext actionContext = CreateActionContext();
                m_state.OnPhysicsTick.Execute(ref actionContext);
            }
        }

        /// <summary>
        /// Takes the aggressor, holds the modifications, then runs the activation actions (and the
        /// tick actions when the asset asks for a tick on activation).
        /// </summary>
        protected virtual void OnActivate(ref GDContext context)
        {
            m_isActive = true;
            m_initialAggressor = context.CurrentAggressor;
            m_lastAggressor = context.CurrentAggressor;
            m_aggressorList.Clear();
            if (context.CurrentAggressor != null)
            {
                m_aggressorList.Add(context.CurrentAggressor);
            }
            m_tickCountdownTimer = GDConstants.TickInterval;

            GDModificationComponent modifications = m_owner.Modifications;
            if (modifications != null)
            {
                GDModificationValueArray values = m_state.Modifications;
                for (int i = 0; i < values.Length; ++i)
                {
                    modifications.EnableModification(values[i].Modification, m_state);
                    modifications.SetModificationValue(values[i].Modification, values[i].Value, m_state);
                }
            }

            GDContext actionContext = CreateActionContext();
            m_state.Activate.Execute(ref actionContext);
            if (m_state.TickOnActivate)
            {
                actionContext = CreateActionContext();
                m_state.Tick.Execute(ref actionContext);
            }
        }

        /// <summary>
        /// Takes the new aggressor and runs the refresh actions.
        /// </summary>
        protected virtual void OnRefresh(ref GDContext context)
        {
            if (context.CurrentAggressor != null)
            {
                m_lastAggressor = context.CurrentAggressor;
            }
            GDContext actionContext = CreateActionContext();
            m_state.OnRefresh.Execute(ref actionContext);
        }

        /// <summary>
        /// Runs the deactivation actions and lets go of the modifications.
        /// </summary>
        protected virtual void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
        {
            GDContext actionContext = CreateActionContext();
            m_state.Deactivate.Execute(ref actionContext);

            GDModificationComponent modifications = m_owner.Modifications;
            if (modifications != null)
            {
                GDModificationValueArray values = m_state.Modifications;
                for (int i = 0; i < values.Length; ++i)
                {
                    modifications.DisableModification(values[i].Modification, m_state);
                }
            }
            m_isActive = false;
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnTick()
        {
            GDContext actionContext = CreateActionContext();
            m_state.Tick.Execute(ref actionContext);
        }

        /// <summary>
        /// The owner's context with the last aggressor as aggressor.
        /// </summary>
        private GDContext CreateActionContext()
        {
            GDContext context = m_owner.Context;
            context.CurrentAggressor = m_lastAggressor;
            return context;
        }
    }
}
