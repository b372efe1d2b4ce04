using UnityEngine;
using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// Sets the speed of each selected object, with the aggressor swapped to self for each call.
    /// </summary>
    public class GDActionSetSpeed : GDPhysicalAction
    {

        [SerializeField, Tooltip("The object set the speed of")]
        private GDObjectSelectorAny m_objectToPush = GDObjectSelectorAny.CurrentTarget;

        [SerializeField, Tooltip("The speed the object will be set to")]
        private float m_speed;

        [SerializeField]
        private GDChangeSpeedMode m_mode;

        
        public override void Execute(ref GDContext context)
        {
            List<GDObject> targets = context.SelectObjects(m_objectToPush);

            for(int i = 0; i < targets.Count; i++)
            {
                // The previous aggressor is saved and restored around each call, so later actions
                // see the original aggressor.
                GDObject previousAggressor = context.CurrentAggressor;
                // We set the context aggressor be the InVehicle Rolling or Group of the driver that we are about to set the speed of - this just fixes the being setting the context aggressor doing outside world damage barrel running bug
                context.CurrentAggressor = context.Self;
                targets[i].SetSpeed(m_speed, m_mode, false, ref context);
                context.CurrentAggressor = previousAggressor;    

            }

            context.ReleaseSelectedObjects(targets);
        }
    }
}
