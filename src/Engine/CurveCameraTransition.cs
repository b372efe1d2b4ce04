using System;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A blend whose weight a designer draws as a curve over 0..1 (ease in and out by default).
    /// </summary>
    [Serializable]
    public class CurveCameraTransition : CameraTransition
    {
        [SerializeField]
        private AnimationCurve m_curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        public CurveCameraTransition(string name) : base(name)
        {
        }

        public override float Evaluate(float progress)
        {
            return Mathf.Clamp01(m_curve.Evaluate(Mathf.Clamp01(progress)));
        }
    }
}
