using System;
using UnityEngine;

namespace Engine.Audio
{
    /// <summary>
    /// Names a sound of the audio banks: its event name, whether it loops and, for a one-shot, how
    /// long it lasts. Two descriptions are equal when these values are.
    /// </summary>
    [Serializable]
    public class SoundEventDescription
    {
        [SerializeField]
        private string m_eventName = string.Empty;
        [SerializeField]
        private bool m_isALoop;
        /// <summary>
        /// Seconds a one-shot plays for; a loop plays until stopped.
        /// </summary>
        [SerializeField]
        private float m_duration;

        public SoundEventDescription()
        {
        }

        public SoundEventDescription(string eventName, bool isALoop, float duration)
        {
            m_eventName = eventName;
            m_isALoop = isALoop;
            m_duration = duration;
        }

        public string EventName
        {
            get { return m_eventName; }
        }
        public bool IsALoop
        {
            get { return m_isALoop; }
        }
        public float Duration
        {
            get { return m_duration; }
        }

        /// <summary>
        /// True when the description names a sound.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(m_eventName);
        }

        public override bool Equals(object obj)
        {
            SoundEventDescription other = obj as SoundEventDescription;
            return other != null && other.m_eventName == m_eventName && other.m_isALoop == m_isALoop && other.m_duration == m_duration;
        }

        public override int GetHashCode()
        {
            return HashUtils.HashString(m_eventName) ^ (m_isALoop ? 1 : 0) ^ m_duration.GetHashCode();
        }
    }
}
