using UnityEngine;

namespace GameDesign
{
    using Engine;

    /// <summary>
    /// A continuing action which executes a continuing action on every game tick.
    /// </summary>
    /// <example> This action can be used to create fire behaviour or the continuing aspects for a landmine. </example>
    public class GDActionContinuous : GDContinuingAction
    {
        /// <summary>
        /// Seconds of game time the tick actions keep running before the instance stops.
        /// </summary>
        [SerializeField, Tooltip("The duration of the action")]
        private float                           m_duration          = 1.0f;

        [SerializeField, ExtendedArrayColour(0x9BDDDB), Tooltip("The actions to do on Tick (OnUpdate)")]
        private GDActionArray                   m_onTick            = new GDActionArray(0);


        /// <summary>
        /// Runs on every physics update for as long as the instance is running, independent of the
        /// countdown.
        /// </summary>
        [SerializeField, ExtendedArrayColour(0x9BDDDB), Tooltip("The physics action to do every physics engine update")]
        private GDPhysicalActionArray           m_onPhysicsTick     = new GDPhysicalActionArray(0);


        public float Duration { get { return m_duration; } }
        public GDActionArray OnTick { get { return m_onTick; } }
        public GDPhysicalActionArray OnPhysicsTick { get { return m_onPhysicsTick; } }


        public override GDContinuingActionInstance CreateInstance()
        {
            return new GDActionContinuousInstance();
        }

    }
}
