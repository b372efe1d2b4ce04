using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A timed state whose modifications ease from the state's values back to their defaults over
    /// its duration, following the tween curve (0 at activation, 1 at expiry).
    /// </summary>
    [Serializable]
    public class GDStateLingering : GDStateTimed
    {
        [SerializeField]
        private AnimationCurve m_modificationTween = new AnimationCurve(new Keyframe(0.0f, 0.0f, 1.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 1.0f));

        public AnimationCurve ModificationTween { get { return m_modificationTween; } }

        public override GDStateInstance CreateInstance(GDObject owner)
        {
            return new GDStateLingeringInstance(this, owner);
        }
    }
}
