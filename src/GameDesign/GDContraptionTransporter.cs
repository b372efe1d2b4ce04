/*
 * Base settings shared by transporter contraptions. They include an optional filter for which
 * objects may be carried, action arrays for trigger entry and for the start and stop of
 * transportation and motion, networking flags, and three delays. GDTransporter reads these through
 * GetTransporterAsset. SynchroniseMotion and StartMotionDelay decide whether motion starts at once
 * or after a PreMotion wait. AfterMotionDelay, plus any ejection delay, holds the object after
 * motion before it is released. Subclasses implement CreateTransporter to build the runtime
 * worker.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{

    public abstract class GDContraptionTransporter : GDContraption
    {
        [SerializeField] [UnityEngine.Tooltip( "(Optional) Used to filter out which objects can be transported" )]                                                              private GDObjectFilter m_transportableObjectsFilter;
        [SerializeField] private GDActionArray  m_onEnterTriggerLocal = new GDActionArray( 0 );
        [SerializeField] [UnityEngine.Tooltip( "Called on the contraption when an object enters the trigger. Both Current Aggressor and Current Object are set to the entering object." )]  private GDActionArray  m_onStartTransportation = new GDActionArray( 0 );
        [SerializeField] [UnityEngine.Tooltip( "Called on the contraption when the transportation of an object finishes. Both Current Aggressor and Current Object are set to the object." )]  private GDActionArray  m_onStopTransportation  = new GDActionArray( 0 );

        [SerializeField] [UnityEngine.Tooltip( "If true, control of the transported object will be taken away from its networkd sync for the duration of the transportation." )]
        private bool m_transportRemotePlayersLocally = false;

        [SerializeField] [UnityEngine.Tooltip( "Synchronizes the start of the motion of all transported objects across the network. Requires a GD Object Networking component to be attached." )]
        private bool m_synchroniseMotion = false;

        [UnityEngine.Tooltip( "Delay before the attractor starts moving" )]
        [SerializeField] private float m_startMotionDelay = 0.0f;
        [UnityEngine.Tooltip( "Called when the attractor starts moving" )]
        [SerializeField] private GDActionArray  m_onStartMotion = new GDActionArray( 0 );
        [UnityEngine.Tooltip( "Called when the attractor stops moving" )]
        [SerializeField] private GDActionArray  m_onStopMotion = new GDActionArray( 0 );
        [UnityEngine.Tooltip( "Delay after the attractor stops moving" )]
        [SerializeField] private float m_afterMotionDelay = 0.0f;

        [UnityEngine.Tooltip( "Staggers the ejection, depending on the order the objects entered. Requres a GD Object Networking component." )]
        [SerializeField] private float m_ejectionStaggerDelay = 0.0f;

        public GDObjectFilter TransportableObjectsFilter => m_transportableObjectsFilter;
        public GDActionArray     OnEnterTriggerLocal       => m_onEnterTriggerLocal;
        public GDActionArray     OnStartTransportation     => m_onStartTransportation;

        public bool TransportRemotePlayersLocally => m_transportRemotePlayersLocally;

        public bool SynchroniseMotion => m_synchroniseMotion;
        public float StartMotionDelay => m_startMotionDelay;
        public GDActionArray OnStartMotion => m_onStartMotion;
        public GDActionArray OnStopMotion => m_onStopMotion;
        public float AfterMotionDelay => m_afterMotionDelay;

        public float EjectionStaggerDelay => m_ejectionStaggerDelay;

        public GDActionArray OnStopTransportation => m_onStopTransportation;

        #region GDElement

        /// <summary>
        /// Each subclass returns the runtime transporter that matches its kind; the spline
        /// contraption returns a GDSplineTransporter.
        /// </summary>
        public abstract GDTransporter CreateTransporter();

        #endregion
    }

}
