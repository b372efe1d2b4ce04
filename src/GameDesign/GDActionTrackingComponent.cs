using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// The actions that an object (an entrant, or an object with no owner) took against
    /// entrants, recorded as they happen so that the assist rules can ask for them later.
    /// </summary>
    public class GDActionTrackingComponent : GDComponent
    {
        /// <summary>
        /// How far back the recorded actions count.
        /// </summary>
        public enum ActionSpanTime
        {
            /// <summary>
            /// Since the victim's last death: while the victim still drives the vehicle it had
            /// when the action was taken.
            /// </summary>
            LastDeath,
        }

        public class TrackedAction
        {
            public ActionTrackingSystem.ActionType Type;
            public GDEntrantObject Victim;
            public GDVehicleObject VictimVehicle;
        }

        private readonly List<TrackedAction> m_actions = new List<TrackedAction>();

        /// <summary>
        /// Records that the context's actor (its owner entrant, else its Self) took the action
        /// against the victim object's owner. Nothing is recorded without a victim entrant, or
        /// against the actor's own entrant.
        /// </summary>
        public static void Record(ActionTrackingSystem.ActionType type, ref GDContext context, GDObject victimObject)
        {
            GDObject actor = context.Owner != null ? context.Owner : context.Self;
            GDEntrantObject victim = victimObject.Context.Owner;
            if (actor == null || victim == null || actor == victim)
            {
                return;
            }
            GDActionTrackingComponent tracking = actor.GetGameplayComponent<GDActionTrackingComponent>();
            if (tracking == null)
            {
                tracking = actor.gameObject.AddComponent<GDActionTrackingComponent>();
            }
            tracking.m_actions.Add(new TrackedAction { Type = type, Victim = victim, VictimVehicle = victim.Vehicle });
        }

        /// <summary>
        /// The latest action against the victim within the span, of the type (of any type when
        /// null); null when there is none.
        /// </summary>
        public TrackedAction FindAction(ActionSpanTime span, GDEntrantObject victim, ActionTrackingSystem.ActionType? type)
        {
            for (int i = m_actions.Count - 1; i >= 0; --i)
            {
                TrackedAction action = m_actions[i];
                if (action.Victim == victim && (type == null || action.Type == type.Value)
                    && (span != ActionSpanTime.LastDeath || ReferenceEquals(action.VictimVehicle, victim.Vehicle)))
                {
                    return action;
                }
            }
            return null;
        }
    }
}
