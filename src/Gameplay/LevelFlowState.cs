/*
 * Base class for one state of a LevelFlow, which holds it and calls its hooks on enter, update,
 * leave and cancel. The enter, update, leave, cancel and custom event hooks do nothing until a
 * subclass overrides them.
 */
using Engine.Common;
using GameDesign;

namespace Gameplay
{
  public class LevelFlowState
  {
    protected LevelFlow m_levelFlow;

    public LevelFlowState(LevelFlow levelFlow)
    {
      m_levelFlow = levelFlow;
    }

    public bool IsHost
    {
      get { return m_levelFlow.System.IsHost; }
    }

    public bool IsNetworkActive
    {
      get { return m_levelFlow.System.IsNetworkActive; }
    }

    /// <summary>
    /// True means only the host may request a transition out of this state.
    /// </summary>
    public virtual bool IsTransitionControlledByHost()
    {
      return true;
    }

    public virtual void OnEnter(NetworkUtils.Reader activationParameters)
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnLeave()
    {
    }

    public virtual void OnCancelled()
    {
    }

    public virtual void OnRequestFinish()
    {
      // On a non-host peer this does nothing.
      if (IsHost)
      {
        m_levelFlow.RequestStateChange(ELevelFlowState.Finishing);
      }
    }

    public virtual void OnCustomEventTriggered(GDActionCustomEvent.ECustomEvent type, ref GDContext context)
    {
    }

    protected void ActivateOvertime()
    {
    }

    protected void ActivateOvertimeInternal()
    {
    }

  }
}
