using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Informs the target object that a named event has been triggered.
    /// The behaviour component may take appropriate action.
    /// </summary>
    [Serializable]
    public class GDActionCustomEvent : GDAction
    {
        /// <summary>
        /// The type of event to trigger.
        /// Numbers are important
        /// </summary>
        public enum ECustomEvent
        {
            BountyCollected             = 0,
            EnteredDropZone             = 1,
            ExitedDropZone              = 2,
            GameModeSpecificEvent       = 3,
            PickUpPowerup               = 4,
            UnequipPowerup              = 5,
            FireCatapult                = 6
        }

        [SerializeField, Tooltip("The type of event to trigger")]
        private ECustomEvent m_eventType = ECustomEvent.BountyCollected;

        [SerializeField, Tooltip("The object to trigger the event on")]
        private GDObjectSelectorAny m_affectedObject;
 
        /// <summary>
        /// CurrentTarget is set to each object while its event fires, then put back so actions that
        /// run after this one see the target they had before.
        /// </summary>
        public override void Execute(ref GDContext context)
        {
            // Preserve context's current target
            GDObject oldTarget                          = context.CurrentTarget;

            // Set the target of this action
            System.Collections.Generic.List<GDObject> affectedObjects = context.SelectObjects(m_affectedObject);

            for (int index = 0; index < affectedObjects.Count; ++index)
            {
                // Temporarily change target to the selected object
                GDObject affectedTarget                 = affectedObjects[index];
                context.CurrentTarget                   = affectedTarget;

                affectedTarget.NotifyCustomEventTriggered(m_eventType,ref context);
            }

            context.CurrentTarget                       = oldTarget;
            context.ReleaseSelectedObjects(affectedObjects);
        }
    }
}
