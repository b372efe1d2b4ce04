/*
 * Runtime state for GDActionRepeating. It runs the action's Actions NumberOfTicks times, each time
 * the countdown reaches zero, and resets the countdown to Delay between runs.
 */
using UnityEngine;

namespace GameDesign
{
    using Engine;

    public class GDActionRepeatingInstance : GDContinuingActionInstance
    {
        private float   m_countdownTimer;
        private int     m_remainingTicks;

        [ExposeProperty]
        public float CountdownTimer
        {
            get { return m_countdownTimer; }
            set { m_countdownTimer = value; }
        }

        [ExposeProperty]
        public int RemainingTicks
        {
            get { return m_remainingTicks; }
            set { m_remainingTicks = value; }
        }

        public override void Initialise()
        {
            GDActionRepeating repeatingAction = m_action as GDActionRepeating;
            m_remainingTicks                  = repeatingAction.NumberOfTicks;

            if (repeatingAction.BeginTickingImmediately)
            {
                // A timer of zero makes the first FastTick run the actions at once.
                m_countdownTimer = 0.0f;
            }
            else
            {
                m_countdownTimer = repeatingAction.Delay;
            }
        }

        public override void FastTick()
        {
            if (m_countdownTimer <= 0.0f)
            {
                GDActionRepeating repeatingAction = m_action as GDActionRepeating;
                repeatingAction.Actions.Execute(ref m_context);
                // The count is checked only after a run, so a NumberOfTicks of 0 or less still
                // runs the actions once. Example: 3 ticks with a delay of 1, not immediate, run at
                // about 1, 2 and 3 after start and then stop.
                --m_remainingTicks;

                // The timer restarts at the full Delay and drops any overshoot from the last
                // frame, so the gaps between runs come out slightly longer than Delay.
                if (m_remainingTicks <= 0)
                    Stop();
                else
                    m_countdownTimer = repeatingAction.Delay;
            }
            else
                m_countdownTimer -= Time.deltaTime;
        }
    }
}
