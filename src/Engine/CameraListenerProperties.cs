using System;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Where a camera logic puts the audio listener.
    /// </summary>
    [Serializable]
    public class CameraListenerProperties
    {
        [SerializeField, Tooltip("Where the listener sits between the ground focus (0) and the camera (1)")]
        private float m_groundToCameraFactor = 0.5f;

        public float GroundToCameraFactor { get { return m_groundToCameraFactor; } }
    }
}
