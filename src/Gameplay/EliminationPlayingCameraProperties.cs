/*
 * Serialized tuning for the elimination camera, read-only at run time through its properties.
 * Per-archetype distance and lens values live in GameArchetypeSpecific, listener placement lives
 * in ListenerProperties, and the rest is kept here. Nothing in this class computes with these
 * values.
 */
using System;
using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The shared camera of elimination: it looks down at the tilt angle and pulls back as the
    /// vehicles spread (the spread measured by the active method, mapped from the min..max
    /// threshold to the min..max distance scale), zooms in toward the overtime scale, and looks
    /// ahead of fast vehicles.
    /// </summary>
    [Serializable]
    public class EliminationPlayingCameraProperties
    {
        /// <summary>
        /// Selects how the spread is measured; this class only stores which method is active,
        /// Variance by default.
        /// </summary>
        public enum SpreadMeasurementMethod
        {
            Variance,
            MaxDistanceToCenter,
            MaxDistanceBetweenCars,
            DistanceBetweenFirstAndLast,
        }

        [Serializable]
        public class GameArchetypeSpecificProperties : EnumeratedProperties<EGameArchetype, EliminationPlayingCameraPropertiesGameArchetypeSpecific>
        {
            /// <summary>
            /// enumIndex is not used, so every archetype starts from the same defaults.
            /// </summary>
            protected override EliminationPlayingCameraPropertiesGameArchetypeSpecific CreateInstance(int enumIndex)
            {
                return new EliminationPlayingCameraPropertiesGameArchetypeSpecific();
            }
        }

        /// <summary>
        /// Created inline, like the listener properties, so a newly made object never holds null
        /// here.
        /// </summary>
        [SerializeField]
        private GameArchetypeSpecificProperties m_gameArchetypeSpecific = new GameArchetypeSpecificProperties();

        [SerializeField]
        private CameraListenerProperties m_listenerProperties = new CameraListenerProperties();

        [SerializeField, Tooltip("Degrees the view is tilted from looking straight down")]
        private float m_tiltAngle = 45.0f;

        /// <summary>
        /// With the defaults, the scale runs from 1 at a spread of 5 to 2 at a spread of 40, taking
        /// the archetype Distance of 30 up to 60.
        /// </summary>
        [SerializeField, Tooltip("The spread at which the camera is closest")]
        private float m_minSpreadthreshold = 5.0f;

        [SerializeField, Tooltip("The spread at which the camera is furthest")]
        private float m_maxSpreadthreshold = 40.0f;

        [SerializeField, Tooltip("The distance scale at the smallest spread")]
        private float m_minDistance = 1.0f;

        [SerializeField, Tooltip("The distance scale at the largest spread")]
        private float m_maxDistance = 2.0f;

        [SerializeField]
        private SpreadMeasurementMethod m_activeSpreadMeasurementMethod = SpreadMeasurementMethod.Variance;

        /// <summary>
        /// At the default of 0.5, the overtime zoom ends at half of that distance.
        /// </summary>
        [SerializeField, Tooltip("The distance scale the overtime zoom ends at")]
        private float m_overtimeZoomMinScalar = 0.5f;

        [SerializeField, Tooltip("The speed above which the camera looks ahead")]
        private float m_speedThreshold = 5.0f;

        /// <summary>
        /// Following the tooltips: at speed 15 with threshold 5 the look-ahead is (15 - 5) × 0.5 =
        /// 5. At speed 30 it would be 12.5, but it is held to the maximum of 10.
        /// </summary>
        [SerializeField, Tooltip("Look-ahead distance per unit of speed above the threshold")]
        private float m_speedLookAheadMultiplier = 0.5f;

        [SerializeField, Tooltip("The largest look-ahead distance")]
        private float m_lookAheadMaxDistance = 10.0f;

        /// <summary>
        /// Zero by default, so the framed centre itself is used.
        /// </summary>
        [SerializeField, Tooltip("Offset of the framed centre, right and up on screen")]
        private Vector2 m_cameraCentreOffset = Vector2.zero;

        public GameArchetypeSpecificProperties GameArchetypeSpecific { get { return m_gameArchetypeSpecific; } }
        public CameraListenerProperties ListenerProperties { get { return m_listenerProperties; } }
        public float TiltAngle { get { return m_tiltAngle; } }
        public float MinSpreadthreshold { get { return m_minSpreadthreshold; } }
        public float MaxSpreadthreshold { get { return m_maxSpreadthreshold; } }
        public float MinDistance { get { return m_minDistance; } }
        public float MaxDistance { get { return m_maxDistance; } }
        public SpreadMeasurementMethod ActiveSpreadMeasurementMethod { get { return m_activeSpreadMeasurementMethod; } }
        public float OvertimeZoomMinScalar { get { return m_overtimeZoomMinScalar; } }
        public float SpeedThreshold { get { return m_speedThreshold; } }
        public float SpeedLookAheadMultiplier { get { return m_speedLookAheadMultiplier; } }
        public float LookAheadMaxDistance { get { return m_lookAheadMaxDistance; } }
        public Vector2 CameraCentreOffset { get { return m_cameraCentreOffset; } }
    }
}
