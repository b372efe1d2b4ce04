using System;
using UnityEngine;

namespace Engine.Audio
{
    /// <summary>
    /// One playable instance of a described sound. Nothing is heard: it keeps whether it plays, on
    /// the game clock. A one-shot ends after its description's duration, a loop when stopped.
    /// </summary>
    [Serializable]
    public class SoundEvent
    {
        [SerializeField]
        private SoundEventDescription m_description = new SoundEventDescription();

        private bool m_isPlaying;
        private double m_startTime;

        public SoundEvent()
        {
        }

        public SoundEvent(SoundEventDescription description)
        {
            m_description = description;
        }

        /// <summary>
        /// The sound the event plays; a new one takes effect at the next Play.
        /// </summary>
        public SoundEventDescription Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        public bool IsALoop
        {
            get { return m_description.IsALoop; }
        }
        public bool IsPlaying
        {
            get { return m_isPlaying && (m_description.IsALoop || GameTime.Time < m_startTime + m_description.Duration); }
        }

        /// <summary>
        /// Starts the sound; a loop that plays already goes on, a one-shot starts again.
        /// </summary>
        public void Play()
        {
            if (!(IsALoop && IsPlaying))
            {
                m_isPlaying = true;
                m_startTime = GameTime.Time;
            }
        }

        /// <summary>
        /// Ends the sound. Immediate would cut it rather than let it fade out; as nothing is heard,
        /// it ends at once either way.
        /// </summary>
        public void Stop(bool immediate)
        {
            m_isPlaying = false;
        }

        /// <summary>
        /// Lets go of the sound: it ends, and the event plays nothing from then on.
        /// </summary>
        public void Unlink()
        {
            Stop(true);
            m_description = new SoundEventDescription();
        }
    }
}
