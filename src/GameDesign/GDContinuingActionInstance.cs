/*
 * Base for the runtime side of a continuing action. Start stores the action and context, marks the
 * instance as running and calls Initialise. Each Update then calls Tick once per
 * GDConstants.TickInterval and FastTick on every call, until Stop clears the running flag.
 * Subclasses read m_action and m_context; Update never calls PhysicalTick.
 */
using System;
using UnityEngine;

namespace GameDesign
{
    using Engine;

    /// <summary>
    /// Gameplay instance of a continuing action
    /// </summary>
    public abstract class GDContinuingActionInstance
    {
        protected GDContinuingAction    m_action;
        protected GDContext             m_context;
        private bool                    m_isRunning;
        /// <summary>
        /// Time left until the next Tick; Start sets it to 0, so the first Update calls Tick.
        /// </summary>
        private float                   m_tickCountdownTimer;

        /// <summary>
        /// Instance of a running continuous action under the direction of a GDObject.
        /// </summary>
        protected GDContinuingActionInstance()
        {
            
        }

        public bool IsRunning { get { return m_isRunning; } }

        public GDContinuingAction Action  { get { return m_action; } }

        public virtual void Initialise()
        {

        }


        public virtual void Tick()
        {

        }

        public virtual void FastTick()
        {

        }

        public virtual void PhysicalTick()
        {

        }

        public void Start(GDContinuingAction action, ref GDContext context)
        {
            m_action            = action;
            m_context           = context;
            m_isRunning         = true;
            m_tickCountdownTimer = 0;
            Initialise();
        }

        public void Update()
        {
            if(m_isRunning)
            {
                if(m_tickCountdownTimer <= 0)
                {
                    Tick();
                    // Adding the interval instead of assigning it keeps leftover time, so Tick
                    // holds its average rate when frames do not line up. A single Update still
                    // makes at most one Tick call.
                    m_tickCountdownTimer += GDConstants.TickInterval;
                }

                m_tickCountdownTimer -= Time.deltaTime;

                FastTick();
            }
        }

        public void Stop()
        {
            m_isRunning = false;
        }
    }
}
