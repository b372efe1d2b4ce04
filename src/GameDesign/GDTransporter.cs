/*
 * Runtime state machine that carries one object through a transporter contraption. The object
 * passes from Off to PreMotion (waiting on a delay or a network sync), then Motion, then
 * PostMotion (a hold after motion), and back to Off. StartTransportation takes the object, enables
 * FreezeProgress on it and runs the start actions. FixedUpdateTransportation, called each fixed
 * step, lets the subclass move the object and advances states with a shared countdown. Each phase
 * change runs its action array with Current Aggressor and Current Object set to the carried
 * object. Initialise must be called first, since every step reads the contraption.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{

    public abstract class GDTransporter
    {
        #region Enums

        protected enum EState
        {
            Off,

            PreMotion,
            Motion,
            PostMotion,
        }

        #endregion

        #region Data

        /// <summary>
        /// True from StartTransportation until StopTransportation; FixedUpdateTransportation does
        /// nothing while it is false.
        /// </summary>
        bool                             m_isActive;
        public bool IsActive => m_isActive;

        protected              EState                  m_state            = EState.Off;

        GDContraptionTransporterObject m_contraptionAsset;
        /// <summary>
        /// An extra hold after motion, received by StartMotion and added to AfterMotionDelay in
        /// StopMotion.
        /// </summary>
        float                          m_ejectionDelay;

        /// <summary>
        /// One timer serves both the PreMotion start delay and the PostMotion hold. It decreases on
        /// every active step, including in Motion, where it is not read.
        /// </summary>
        protected              float                   m_delayCountdownTimer;
        /// <summary>
        /// The motion start time as game time. The spline subclass uses it to work out how much
        /// motion time remains.
        /// </summary>
        protected              double                  m_startTime;

        protected              GDObject                m_object;
        public GDObject Object => m_object;

        /// <summary>
        /// True for both a sync wait and a plain start delay, since both use PreMotion.
        /// </summary>
        public bool IsWaitingOnSync => m_state == EState.PreMotion;
        #endregion

        #region Public Functions

        public virtual void Initialise( GDContraptionTransporterObject contraption )
        {
            m_contraptionAsset = contraption;
        }

        public virtual void StartTransportation( GDObject obj )
        {
            m_isActive  = true;
            m_object = obj;

            GDContext context = m_contraptionAsset.Context;
            context.CurrentAggressor = m_object;
            context.CurrentObject    = m_object;

            if( m_object.Modifications != null )
            {
                // FreezeProgress is enabled with the contraption as its source; StopTransportation
                // disables it with the same source.
                m_object.Modifications.EnableModification( GDModification.FreezeProgress, m_contraptionAsset );
            }

            m_contraptionAsset.GetTransporterAsset().OnStartTransportation.Execute( ref context );

            GDContraptionTransporter transporterAsset = m_contraptionAsset.GetTransporterAsset();

            // Synchronised motion waits in PreMotion with the timer at 0.
            // FixedUpdateTransportation never leaves this state by itself, so StartMotion must
            // come from elsewhere.
            if( transporterAsset.SynchroniseMotion )
            {
                m_state             = EState.PreMotion;
                m_delayCountdownTimer = 0.0f;
            }
            else if( transporterAsset.StartMotionDelay > 0.0f )
            {
                m_state = EState.PreMotion;
                m_delayCountdownTimer = transporterAsset.StartMotionDelay;
            }
            else
            {
                // With no delay, motion starts now with no ejection delay.
                StartMotion( GameTime.Time, 0.0f );
            }
        }

        public virtual void StartMotion( double startTime, float ejectionDelay = 0.0f )
        {
            GDContext context = m_contraptionAsset.Context;
            context.CurrentAggressor = m_object;
            context.CurrentObject    = m_object;
            m_contraptionAsset.GetTransporterAsset().OnStartMotion.Execute( ref context );

            m_ejectionDelay = ejectionDelay;
            m_startTime  = startTime;
            m_state   = EState.Motion;
        }

        public virtual void StopMotion()
        {
            GDContraptionTransporter transporterAsset = m_contraptionAsset.GetTransporterAsset();

            // OnStopMotion runs only when there is a hold. For example, an after-delay of 0.5 and
            // an ejection delay of 0.2 give a 0.7 s hold. With both at 0, transportation ends at
            // once.
            if( transporterAsset.AfterMotionDelay > 0.0f || m_ejectionDelay > 0.0f )
            {
                GDContext context = m_contraptionAsset.Context;
                context.CurrentAggressor = m_object;
                context.CurrentObject    = m_object;
                m_contraptionAsset.GetTransporterAsset().OnStopMotion.Execute( ref context );

                m_state            = EState.PostMotion;
                m_delayCountdownTimer = transporterAsset.AfterMotionDelay + m_ejectionDelay;
            }
            else
            {
                StopTransportation();
            }
        }

        public virtual void StopTransportation( bool force = false )
        {
            GDContext context = m_contraptionAsset.Context;
            context.CurrentAggressor = m_object;
            context.CurrentObject    = m_object;
            m_contraptionAsset.GetTransporterAsset().OnStopTransportation.Execute( ref context );

            if( m_object.Modifications != null )
            {
                m_object.Modifications.DisableModification( GDModification.FreezeProgress, m_contraptionAsset );
            }

            // Resetting these lets the same transporter carry another object.
            m_isActive  = false;
            m_object = null;
            m_state  = EState.Off;
        }

        public virtual void OnStartTransportationRemote( GDObject obj )
        {}

        public virtual void OnStopTransportationRemote( GDObject obj )
        {}

        public virtual void OnStartMotinRemote( GDObject obj )
        {}

        public virtual void OnStopMotionRemote( GDObject obj )
        {}

        public abstract void OnFixedUpdateTransportation();

        #region Debug

        public virtual void DebugDraw()
        {}

        #endregion

        public void FixedUpdateTransportation()
        {
            if( m_isActive )
            {
                switch( m_state )
                {
                    case EState.Off:
                        break;

                    // The subclass moves the object first, then the delay is tested against the
                    // timer as it stood before this step's decrement. With a 0.05 delay and 0.02 s
                    // steps, the timer reads 0.05, 0.03, 0.01 and then −0.01, so motion starts on
                    // the fourth step.
                    case EState.PreMotion:
                        {
                            OnFixedUpdateTransportation();

                            GDContraptionTransporter transporterAsset = m_contraptionAsset.GetTransporterAsset();
                            if( !transporterAsset.SynchroniseMotion && m_delayCountdownTimer <= 0.0f )
                            {
                                StartMotion( GameTime.Time, 0.0f );
                            }
                        }
                        break;

                    case EState.Motion:
                        {
                            OnFixedUpdateTransportation();
                        }
                        break;

                    case EState.PostMotion:
                        {
                            OnFixedUpdateTransportation();

                            // The virtual StopTransportation runs, so subclass exit handling such
                            // as spline ejection applies here.
                            if( m_delayCountdownTimer <= 0.0f )
                            {
                                StopTransportation();
                            }
                        }
                        break;
                }

                // Runs after the switch, even when the state changed inside it.
                m_delayCountdownTimer -= Time.fixedDeltaTime;
            }
        }
        #endregion
    }

}
