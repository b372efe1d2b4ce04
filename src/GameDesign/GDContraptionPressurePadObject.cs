using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A pressure pad. While something stands on the active pad its timer plays; played through
    /// (TimerPlayDuration) the pad triggers and the timer rewinds (over TimerRewindDuration) before
    /// it can play again. Left mid-play, the timer pauses (TimerPauseDuration), plays on if pressed
    /// again meanwhile, else rewinds. The asset's actions run on the pad with the first object on
    /// it as aggressor.
    /// </summary>
    public class GDContraptionPressurePadObject : GDContraptionObject
    {
        public enum ETimerState
        {
            Idle,
            Playing,
            Paused,
            Rewinding,
        }

        private ETimerState m_timerState = ETimerState.Idle;
        private float m_timer;
        private float m_pauseCountdownTimer;

        public ETimerState TimerState { get { return m_timerState; } }

        /// <summary>
        /// The seconds of play on the timer.
        /// </summary>
        public float Timer { get { return m_timer; } }

        private GDContraptionPressurePad Pad { get { return ContraptionAsset as GDContraptionPressurePad; } }

        protected override void OnActivated()
        {
            Run(Pad.OnActivate);
        }

        /// <summary>
        /// The deactivation actions run, and the timer is set back.
        /// </summary>
        protected override void OnDeactivated()
        {
            Run(Pad.OnDeactivate);
            m_timerState = ETimerState.Idle;
            m_timer = 0.0f;
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!IsActive)
            {
                return;
            }
            GDContraptionPressurePad pad = Pad;
            bool pressed = ObjectsInside.Count > 0;
            float deltaTime = Time.fixedDeltaTime;
            switch (m_timerState)
            {
                case ETimerState.Idle:
                    if (pressed)
                    {
                        Change(ETimerState.Playing, pad.OnStartTimer);
                    }
                    break;
                case ETimerState.Playing:
                    if (!pressed)
                    {
                        m_pauseCountdownTimer = pad.TimerPauseDuration;
                        Change(ETimerState.Paused, pad.OnPauseTimer);
                        break;
                    }
                    m_timer += deltaTime;
                    if (m_timer >= pad.TimerPlayDuration)
                    {
                        m_timer = pad.TimerPlayDuration;
                        Run(pad.OnTriggered);
                        Change(ETimerState.Rewinding, pad.OnStartRewindTimer);
                    }
                    break;
                case ETimerState.Paused:
                    m_pauseCountdownTimer -= deltaTime;
                    if (pressed)
                    {
                        Change(ETimerState.Playing, pad.OnStartTimer);
                    }
                    else if (m_pauseCountdownTimer <= 0.0f)
                    {
                        Change(ETimerState.Rewinding, pad.OnStartRewindTimer);
                    }
                    break;
                case ETimerState.Rewinding:
                    // A full timer rewinds in TimerRewindDuration; no duration rewinds at once.
                    m_timer -= pad.TimerRewindDuration > 0.0f ? deltaTime * pad.TimerPlayDuration / pad.TimerRewindDuration : m_timer;
                    if (m_timer <= 0.0f)
                    {
                        m_timer = 0.0f;
                        Change(ETimerState.Idle, pad.OnFinishRewindTimer);
                    }
                    break;
            }
        }

        private void Change(ETimerState state, GDActionArray actions)
        {
            m_timerState = state;
            Run(actions);
        }

        private void Run(GDActionArray actions)
        {
            GDContext context = Context;
            context.CurrentAggressor = ObjectsInside.Count > 0 ? ObjectsInside[0] : null;
            actions.Execute(ref context);
        }
    }
}
