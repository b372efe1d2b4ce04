/*
 * Two state machine states whose OnDeadlineReached and OnTimer report, with priority 0, whether
 * time is up. The deadline state compares against Unity's Time.time, and the timer state counts
 * the steps passed to Update since OnEnter.
 */
using UnityEngine;

public class LevelFlowStateDeadline : Engine.StateMachineState
{
    public LevelFlowStateDeadline(float deadline)
    {
        Deadline = deadline;
    }

    public float Deadline { get; set; }

    public bool OnDeadlineReached(Engine.StateMachine sender, out int priority)
    {
        priority = 0;

        return Time.time >= Deadline;
    }
}

// Timer, increased by the elapsed time step.
public class LevelFlowStateTimer : Engine.StateMachineState
{
    public LevelFlowStateTimer(float duration)
    {
        Duration = duration;
    }

    public float Timer { get; set; }
    public float Duration { get; set; }   // In seconds.

    public bool OnTimer(Engine.StateMachine sender, out int priority)
    {
        priority = 0;

        return Timer >= Duration;
    }

    public override void OnEnter(int previousState)
    {
        Timer = 0;
    }

    public override float Update(float timeStep)
    {
        Timer += timeStep;
        // Returns the time past the duration, so 5.5 seconds into a 5 second timer gives 0.5;
        // before that the result is negative.
        return (Timer - Duration);
    }
}
