using Engine;

namespace Gameplay
{
  public abstract class LevelEndCondition
  {
    public LevelEndCondition()
    {
    }

    public abstract bool CheckRaceEndCondition();
  }

  public class LevelEndConditionTime : LevelEndCondition
  {
    protected int m_timeLimit; // Time limit in seconds.
    protected float m_overtimeDuration;

    public LevelEndConditionTime(int timeLimit)
      : base()
    {
      m_timeLimit = timeLimit;
      m_overtimeDuration = GameModeSpecificProperties.GetCurrentGameModeProperties().OvertimeDuration;
    }

    /// <summary>
    /// A time limit of zero or less never ends the round. While overtime is active, the limit is
    /// extended by the game mode's overtime duration.
    /// </summary>
    public override bool CheckRaceEndCondition()
    {
      double elapsedTime = LevelFlowSystem.Instance().GetCurrentStateTime();
      float realTimeLimit = LevelFlow.Instance().OvertimeActive ? m_timeLimit + m_overtimeDuration : m_timeLimit;
      return m_timeLimit > 0 && elapsedTime >= realTimeLimit;
    }

    /// <summary>
    /// Ignores overtime, so this goes negative once overtime runs past the base limit.
    /// </summary>
    public double ComputeTimeRemaining()
    {
        double elapsedTime = LevelFlowSystem.Instance().GetCurrentStateTime();
        return m_timeLimit - elapsedTime;
    }
  }

  public class LevelEndConditionEliminationTime : LevelEndConditionTime
  {
    public LevelEndConditionEliminationTime(int timeLimit, LevelFlowStateEliminationPlaying playingState)
      : base(timeLimit)
    {
      m_playingState = playingState;
    }

    /// <summary>
    /// Adds the time already spent in earlier playing stretches to the current state time. It never
    /// ends the round while overtime is active, nor with a time limit of zero or less.
    /// </summary>
    public override bool CheckRaceEndCondition()
    {
      bool ret = true;
      LevelFlow levelFlow = LevelFlow.Instance();
      if (levelFlow.OvertimeActive || m_timeLimit <= 0 || m_timeLimit > m_playingState.CumulativeStateTime + levelFlow.CurrentStateTime)
      {
        ret = false;
      }

      return ret;
    }

    private LevelFlowStateEliminationPlaying m_playingState;
  }
}
