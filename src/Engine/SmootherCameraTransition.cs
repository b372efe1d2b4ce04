using System;

namespace Engine
{
    /// <summary>
    /// A blend that starts and ends at rest: the weight follows the smootherstep curve.
    /// </summary>
    [Serializable]
    public class SmootherCameraTransition : CameraTransition
    {
        public SmootherCameraTransition(string name) : base(name)
        {
        }

        public override float Evaluate(float progress)
        {
            return Tween.Smoother(progress);
        }
    }
}
