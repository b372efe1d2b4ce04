using UnityEngine;

namespace GameDesign
{
    using Engine;

    /// <summary>
    /// A continuing action that will execute a single action after a delay.
    /// </summary>
    /// <example> This action can be used to implement time delayed fuse triggers for a landmine. </example>
    public class GDActionDelayed : GDContinuingAction
    {
        /// <summary>
        /// Seconds to wait before the actions run once.
        /// </summary>
        [SerializeField,Tooltip("The delay after which the action is run")]
        private float         m_delay       = 1.0f;

        [SerializeField,Tooltip("The actions to run after the delay has passed"),ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_actions     = new GDActionArray(1);

        public float Delay { get { return m_delay; } }
        public GDActionArray Actions { get { return m_actions; } }


        public override GDContinuingActionInstance CreateInstance()
        {
            return new GDActionDelayedInstance();
        }
    }
}
