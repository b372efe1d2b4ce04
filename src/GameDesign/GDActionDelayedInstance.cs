/*
 * Runtime state for GDActionDelayed. It counts down from the action's Delay and runs the action's
 * Actions once, on the first FastTick that finds the timer at or below zero, and then stops.
 */
using UnityEngine;

namespace GameDesign
{
    using Engine;

    public class GDActionDelayedInstance : GDContinuingActionInstance
    {
        private float                       m_countdownTimer;

        [ExposeProperty]
        public float CountdownTimer
        {
            get { return m_countdownTimer; }
        }


        public override void Initialise()
        {
            GDActionDelayed delayedAction = m_action as GDActionDelayed;
            m_countdownTimer        = delayedAction.Delay;
        }

        public override void FastTick()
        {
            if (m_countdownTimer <= 0.0f)
            {
                GDActionDelayed delayedAction = m_action as GDActionDelayed;
                delayedAction.Actions.Execute(ref m_context);
                // Stop clears the running flag, so Update makes no further FastTick calls and the
                // actions never run again.
                Stop();
            }
            else
            {
                m_countdownTimer -= Time.deltaTime;
            }
        }
    }
}
