/*
 * Stores designer-set data for a pressure-pad contraption: three timer durations (play, pause and
 * rewind) and seven action arrays for activation, deactivation and timer events. Each field is
 * exposed through a read-only property. No logic runs here; other code reads these values to drive
 * the pad.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{

    public class GDContraptionPressurePad : GDContraption
    {
        /// <summary>
        /// Each duration defaults to 1.0 and is only stored here; nothing in this class checks it
        /// for zero or negative values.
        /// </summary>
        [SerializeField] private float m_timerPlayDuration = 1.0f;
        public float TimerPlayDuration => m_timerPlayDuration;
        [SerializeField] private float m_timerPauseDuration = 1.0f;
        public float TimerPauseDuration => m_timerPauseDuration;
        [SerializeField] private float m_timerRewindDuration = 1.0f;
        public float TimerRewindDuration => m_timerRewindDuration;

        [UnityEngine.Tooltip( "Called when the contraption is activated, both at the start of a level if 'Start Active' is set on the component, and when an ActivateObject action is called on the contraption" )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onActivate = new GDActionArray( 0 );
        public GDActionArray OnActivate => m_onActivate;

        [UnityEngine.Tooltip( "Called when the contraption is deactivated (when a DeactivateObject action is called on the contraption)" )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onDeactivate = new GDActionArray( 0 );
        public GDActionArray OnDeactivate => m_onDeactivate;

        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onStartTimer = new GDActionArray( 0 );
        public GDActionArray OnStartTimer => m_onStartTimer;

        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onTriggered = new GDActionArray( 0 );
        public GDActionArray OnTriggered => m_onTriggered;

        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onPauseTimer = new GDActionArray( 0 );
        public GDActionArray OnPauseTimer => m_onPauseTimer;

        /// <summary>
        /// The field name repeats "On", but the property is OnStartRewindTimer. Unity serializes by
        /// field name, so renaming this field would drop saved values unless FormerlySerializedAs
        /// is added, as is done for m_onReset in other contraptions.
        /// </summary>
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onOnStartRewindTimer = new GDActionArray( 0 );
        public GDActionArray OnStartRewindTimer => m_onOnStartRewindTimer;

        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onFinishRewindTimer = new GDActionArray( 0 );
        public GDActionArray OnFinishRewindTimer => m_onFinishRewindTimer;
    }

}
