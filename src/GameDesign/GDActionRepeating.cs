using UnityEngine;

namespace GameDesign
{
    using Engine;

    /// <summary>
    /// A continuing action that will execute a number of actions a number of times, with a delay between each tick.
    /// </summary>
    /// <example>This action can be used to implement the continuing effects of a Squidger catapult's parameter.</example>
    public class GDActionRepeating : GDContinuingAction
    {
        /// <summary>
        /// When set, the first run happens on the first frame and the remaining ones follow at each
        /// delay.
        /// </summary>
        [SerializeField,Tooltip("Whether the fist tick happens immediately, or after the first delay")]
        private bool            m_beginTickingImmediately   = false;

        [SerializeField,Tooltip("The delay between the action runs")]
        private float           m_delay                     = 1.0f;

        /// <summary>
        /// Zero or a negative value still runs the actions once, because the count is only checked
        /// after a run.
        /// </summary>
        [SerializeField, Tooltip("How many times the action should run before stopping")]
        private int             m_numberOfTicks             = 3;

        [SerializeField,ExtendedArrayColour(0x9BDDDB),Tooltip("The actions that are run everytime the delay is elapsed")]
        private GDActionArray   m_actions                   = new GDActionArray(1);


        public float Delay { get { return m_delay; } }
        public GDActionArray Actions { get { return m_actions; } }
        public int NumberOfTicks { get { return m_numberOfTicks; } }
        public bool BeginTickingImmediately { get { return m_beginTickingImmediately; } }

        public override GDContinuingActionInstance CreateInstance()
        {
            return new GDActionRepeatingInstance();
        }
    }
}
