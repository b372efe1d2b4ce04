// Stand-in for the Unity engine: AnimationCurve (its keys).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A curve through keys sorted by time.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
            : this(new Keyframe[0])
        {
        }

        /// <summary>A copy of the keys, in time order; a value set is copied and sorted.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                // Stable insertion sort: keys with equal times keep their given order.
                for (int i = 1; i < sorted.Length; ++i)
                {
                    Keyframe key = sorted[i];
                    int j = i - 1;
                    while (j >= 0 && sorted[j].time > key.time)
                    {
                        sorted[j + 1] = sorted[j];
                        --j;
                    }
                    sorted[j + 1] = key;
                }
                m_keys = sorted;
            }
        }

        public int length { get { return m_keys.Length; } }

        public Keyframe this[int index] { get { return m_keys[index]; } }
    }
}
