using UnityEngine;

namespace GameDesign
{
    using Engine;

    /// <summary>
    /// An action that is a abstract class for all continuing actions.
    /// A continuing action is an action that runs until stopped, or until a parameter elapses.
    /// </summary>
    public abstract class GDContinuingAction : GDAction
    {
        /// <summary>
        /// Each run needs its own instance so several copies of one action can run at once with
        /// their own timers.
        /// </summary>
        public abstract GDContinuingActionInstance CreateInstance();

        public override void Execute(ref GDContext context)
        {
            // Running is handed to Self, which owns the instance and ticks it; this action only
            // starts it.
            context.Self.RunContinuingAction(this,ref context);
        }

    }
}
