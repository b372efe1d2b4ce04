using System;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The timing of the intro's cameras: when the game camera takes over, and how long the blend
    /// to it lasts.
    /// </summary>
    [Serializable]
    public class IntroCameraTimes
    {
        [SerializeField, Tooltip("Seconds into the intro when the game camera takes over")]
        private float m_gameCameraTime = 4.0f;

        [SerializeField, Tooltip("Seconds the blend to the game camera lasts")]
        private float m_transitionDuration = 1.0f;

        public float TransitionDuration { get { return m_transitionDuration; } }

        public EStartSequenceIntroCamera GetStateAtTime(float time)
        {
            return time >= m_gameCameraTime ? EStartSequenceIntroCamera.GameCamera : EStartSequenceIntroCamera.IntroCamera;
        }
    }
}
