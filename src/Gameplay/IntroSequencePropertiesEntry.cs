using System;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// A level intro: how long it lasts and the timing of its cameras.
    /// </summary>
    [Serializable]
    public class IntroSequencePropertiesEntry
    {
        [SerializeField, Tooltip("Seconds the intro lasts")]
        private float m_duration = 5.0f;

        [SerializeField]
        private IntroCameraTimes m_introCameraTimes = new IntroCameraTimes();

        public float Duration { get { return m_duration; } }
        public IntroCameraTimes IntroCameraTimes { get { return m_introCameraTimes; } }
    }
}
