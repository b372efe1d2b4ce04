using System;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The elimination camera's setting for one level: the heading it looks along.
    /// </summary>
    [Serializable]
    public class EliminationPlayingCameraPropertiesLevelSpecific
    {
        [SerializeField, Tooltip("Degrees the camera is turned about the vertical (0 looks along +Z)")]
        private float m_panAngle = 0.0f;

        public EliminationPlayingCameraPropertiesLevelSpecific()
        {
        }

        public float PanAngle { get { return m_panAngle; } }
    }
}
