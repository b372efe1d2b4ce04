/*
 * Queues design events and dispatches them to listener delegates grouped by trigger. All three
 * notification methods go through Register, which appends a GDEvent to m_pending; nothing is
 * delivered until LateUpdate. LateUpdate snapshots and clears the queue, then calls each event's
 * listeners in the order the events were registered. AddListener and RemoveListener combine or
 * strip delegates in m_listeners, and Instance exposes the component from Awake until it is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The game module that hands the events of the level flow and the game mode to the design
    /// elements that listen for them. Events registered during a frame are handed over, in order,
    /// after the frame's updates.
    /// </summary>
    public class GDEventSystem : MonoBehaviour
    {
        private static GDEventSystem s_instance = null;

        private readonly List<GDEvent> m_pending = new List<GDEvent>();
        /// <summary>
        /// A trigger that has lost all of its listeners stays in the dictionary with null as its
        /// value.
        /// </summary>
        private readonly Dictionary<EventId.ESourceTrigger, Action<GDEvent>> m_listeners = new Dictionary<EventId.ESourceTrigger, Action<GDEvent>>();

        public static GDEventSystem Instance()
        {
            return s_instance;
        }

        public void RegisterLevelFlowNotification(EventId.ESourceTrigger trigger)
        {
            Register(trigger, 0, null);
        }

        public void RegisterLevelFlowNotification(EventId.ESourceTrigger trigger, int value, GDEntrantObject entrant)
        {
            Register(trigger, value, entrant);
        }

        public void RegisterGameModeNotification(EventId.ESourceTrigger trigger)
        {
            Register(trigger, 0, null);
        }

        public void AddListener(EventId.ESourceTrigger trigger, Action<GDEvent> listener)
        {
            Action<GDEvent> listeners;
            m_listeners.TryGetValue(trigger, out listeners);
            // A missing key leaves listeners null, and null + listener is just listener. Adding
            // the same delegate twice makes it run twice per event.
            m_listeners[trigger] = listeners + listener;
        }

        public void RemoveListener(EventId.ESourceTrigger trigger, Action<GDEvent> listener)
        {
            Action<GDEvent> listeners;
            if (m_listeners.TryGetValue(trigger, out listeners))
            {
                // Removes the last matching subscription. Removing the only one leaves null under
                // the key, which is why LateUpdate checks for null.
                m_listeners[trigger] = listeners - listener;
            }
        }

        private void Register(EventId.ESourceTrigger trigger, int value, GDEntrantObject entrant)
        {
            GDEvent gdEvent = new GDEvent();
            gdEvent.Trigger = trigger;
            gdEvent.Value = value;
            gdEvent.Entrant = entrant;
            m_pending.Add(gdEvent);
        }

        void Awake()
        {
            s_instance = this;
        }

        void LateUpdate()
        {
            // The queue is copied and cleared first, so events that listeners register during
            // dispatch wait for the next LateUpdate instead of being added to a list that is being
            // enumerated, which would throw. Events whose trigger has no listener are dropped. If
            // a listener throws, the rest of this snapshot is not delivered, because it has
            // already left the queue.
            GDEvent[] events = m_pending.ToArray();
            m_pending.Clear();
            foreach (GDEvent gdEvent in events)
            {
                Action<GDEvent> listeners;
                if (m_listeners.TryGetValue(gdEvent.Trigger, out listeners) && listeners != null)
                {
                    listeners(gdEvent);
                }
            }
        }

        void OnDestroy()
        {
            // Clears the static field only if it still points here, so a newer instance set in its
            // own Awake is kept.
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
