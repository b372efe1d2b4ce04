/*
 * Configures a transporter that carries objects along a spline. The settings cover travel speed, a
 * curve from normalised time to spline position, a blend-in duration, how rigidly the object
 * follows, how its pickup offset changes over the trip, and how it exits. CreateTransporter
 * returns a GDSplineTransporter, which reads these values through the contraption object on every
 * step.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{

    public class GDContraptionSplineTransporter : GDContraptionTransporter
    {
        /// <summary>
        /// In Automatic mode the object keeps the velocity measured on the last movement step,
        /// optionally turning to face it. In Custom mode that velocity is replaced by ExitSpeed
        /// along the exit direction (see GDSplineTransporter.StopTransportation).
        /// </summary>
        public enum EExitSpeedMode
        {
            Automatic,
            Custom
        }

        [UnityEngine.Tooltip( "How the exit speed is calculated. Automatic calculates the exit speed depending on the travel speed." )]
        [SerializeField] private EExitSpeedMode m_exitSpeedMode;


        [UnityEngine.Tooltip( "Speed (in units/s) at which the attractor goes along the spline" )]
        [SerializeField] private float m_baseSpeed = 20.0f;
        [UnityEngine.Tooltip( "The position of the attractor on the spline in relation with normalised time" )]
        [SerializeField]                                                 private AnimationCurve m_positionCurve           = AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 1.0f );
        [UnityEngine.Tooltip( "Time it takes to interpolate from the current position to the driven position" )]
        [SerializeField]                                                 private float          m_initialLerpDuration     = 1.0f;
        [UnityEngine.Tooltip( "Defines how strong the attractor is. 0 = no attraction, 1 = rigid movement" )]
        [SerializeField] [UnityEngine.Range( 0, 1 )]                     private float          m_motionConstraint        = 0.9f;
        [UnityEngine.Tooltip( "How the offset to the spline gets affected over the duration of travel" )]
        [SerializeField]                                                 private AnimationCurve m_offsetCurve             = AnimationCurve.Linear( 0.0f, 1.0f, 1.0f, 1.0f );
        [UnityEngine.Tooltip( "The speed at which the object will be flung out of the transporter. Used only if 'Exit Speed Mode' is set to Custom." )]
        [SerializeField]                                                 private float          m_exitSpeed               = 0.0f;
        [UnityEngine.Tooltip( "Whether the object should be aligned to the exit velocity on exit." )]
        [SerializeField]                                                 private bool           m_alignToVelocityOnExit   = false;

        public float         BaseSpeed             => m_baseSpeed;
        public AnimationCurve PositionCurve         => m_positionCurve;
        public float         InitialLerpDuration   => m_initialLerpDuration;
        public float         MotionConstraint      => m_motionConstraint;
        public AnimationCurve OffsetCurve           => m_offsetCurve;
        public EExitSpeedMode ExitSpeedMode         => m_exitSpeedMode;
        public float         ExitSpeed             => m_exitSpeed;
        public bool          AlignToVelocityOnExit => m_alignToVelocityOnExit;

        #region GDElement

        /// <summary>
        /// Returns a new instance on every call; none is cached here.
        /// </summary>
        public override GDTransporter CreateTransporter()
        {
            return new GDSplineTransporter();
        }

        #endregion
    }

}
