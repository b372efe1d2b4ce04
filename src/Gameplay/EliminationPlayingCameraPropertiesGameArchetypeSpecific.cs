/*
 * Distance and lens values for one game archetype, held per archetype by
 * GameArchetypeSpecificProperties and exposed read-only.
 */
using System;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The elimination camera's distance and lens for one game archetype.
    /// </summary>
    [Serializable]
    public class EliminationPlayingCameraPropertiesGameArchetypeSpecific
    {
        /// <summary>
        /// The base distance before the spread scale is applied, 30 by default.
        /// </summary>
        [SerializeField, Tooltip("The camera's distance from the framed centre, scaled by the spread")]
        private float m_distance = 30.0f;

        [SerializeField]
        private float m_fieldOfView = 40.0f;

        [SerializeField]
        private float m_nearClip = 0.3f;

        [SerializeField]
        private float m_farClip = 1000.0f;

        public float Distance { get { return m_distance; } }
        public float FieldOfView { get { return m_fieldOfView; } }
        public float NearClip { get { return m_nearClip; } }
        public float FarClip { get { return m_farClip; } }
    }
}
