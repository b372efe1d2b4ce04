/*
 * A design object whose BoostObject hands a target the pad's boosting state. The serialized launch
 * and correction values are never used by the pad itself; they are exposed only through read-only
 * properties for that state to read.
 */
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A pad that launches vehicles along an arc: boosting an object applies the pad's boosting
    /// state to it, with the pad as aggressor; the state reads the launch from the pad.
    /// </summary>
    public class GDBoostPad : GDObject
    {
        [SerializeField]
        private GDStatePadBoosting m_boostState;

        [SerializeField, Tooltip("Seconds the launch lasts")]
        private float m_duration = 1.0f;

        [SerializeField, Tooltip("Launch speed along the pad's forward axis")]
        private float m_targetSpeed = 30.0f;

        [SerializeField, Tooltip("Whether the arc falls under gravity")]
        private bool m_useGravity = true;

        /// <summary>
        /// These tuning values have no tooltip; this class sets only their defaults and never
        /// checks their ranges.
        /// </summary>
        [SerializeField]
        private float m_maxPositionError = 2.0f;

        [SerializeField]
        private float m_velocityCorrectionStrength = 0.5f;

        [SerializeField]
        private float m_positionCorrectionStrength = 5.0f;

        [SerializeField]
        private float m_maxOrientationError = 45.0f;

        [SerializeField]
        private float m_orientationCorrectionStrength = 0.5f;

        [SerializeField]
        private float m_angVelCorrectionStrength = 0.5f;

        public float Duration { get { return m_duration; } }
        public float TargetSpeed { get { return m_targetSpeed; } }
        public bool UseGravity { get { return m_useGravity; } }
        public float MaxPositionError { get { return m_maxPositionError; } }
        public float VelocityCorrectionStrength { get { return m_velocityCorrectionStrength; } }
        public float PositionCorrectionStrength { get { return m_positionCorrectionStrength; } }
        public float MaxOrientationError { get { return m_maxOrientationError; } }
        public float OrientationCorrectionStrength { get { return m_orientationCorrectionStrength; } }
        public float AngVelCorrectionStrength { get { return m_angVelCorrectionStrength; } }

        public void BoostObject(GDObject obj)
        {
            // A null target or an unassigned boosting state ends the call with no effect.
            if (obj == null || m_boostState == null)
            {
                return;
            }
            // Copied into a local because a property cannot be passed by ref. If ActivateState
            // reassigns the ref, only this local changes.
            GDContext context = Context;
            obj.ActivateState(m_boostState, GDConstants.DefaultRemoteAffectMode, ref context, null, null);
        }
    }
}
