/*
 * Runtime state for GDActionContinuous. It counts down from the action's Duration, running OnTick
 * on each FastTick until the time is used up, and runs OnPhysicsTick on each PhysicalTick.
 */
using UnityEngine;

namespace GameDesign
{
    using Engine;

    public class GDActionContinuousInstance : GDContinuingActionInstance
    {
        private float                   m_countdownTimer;

        [ExposeProperty]
        public float CountdownTimer
        {
            get { return m_countdownTimer; }
            set { m_countdownTimer = value; }
        }

        public override void Initialise()
        {
            GDActionContinuous continuingAction = m_action as GDActionContinuous;
            m_countdownTimer                    = continuingAction.Duration;
        }

        public override void FastTick()
        {
            // A Duration of 0 or less stops on the first FastTick without running OnTick. Example:
            // a duration of 1 with frames of 0.02 runs OnTick about 50 times.
            if (m_countdownTimer <= 0.0f)
                Stop();
            else
            {
                GDActionContinuous continuingAction = m_action as GDActionContinuous;
                continuingAction.OnTick.Execute(ref m_context);
                m_countdownTimer -= Time.deltaTime;
            }
        }

        public override void PhysicalTick()
        {
            GDActionContinuous continuingAction = m_action as GDActionContinuous;
            // This method has no countdown check; it runs the physics actions whenever it is
            // called.
            continuingAction.OnPhysicsTick.Execute(ref m_context);
        }
    }
}
