// Stand-in for the Unity engine: AnimationCurve (real maths).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A curve through keys sorted by time. Between two keys it is the cubic Hermite spline
    /// given by their values, the first key's outTangent and the second key's inTangent (an
    /// infinite tangent holds the first value: a step). Before the first key and after the last
    /// it keeps their values.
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

        /// <summary>The curve's value at time; 0 for a curve with no keys.</summary>
        public float Evaluate(float time)
        {
            int count = m_keys.Length;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1 || time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            if (time >= m_keys[count - 1].time)
            {
                return m_keys[count - 1].value;
            }

            int next = 1;
            while (m_keys[next].time < time)
            {
                ++next;
            }
            Keyframe from = m_keys[next - 1];
            Keyframe to = m_keys[next];

            if (float.IsInfinity(from.outTangent) || float.IsInfinity(to.inTangent))
            {
                return from.value;
            }

            // Positive: from.time < time <= to.time.
            float span = to.time - from.time;

            float s = (time - from.time) / span;
            float s2 = s * s;
            float s3 = s2 * s;
            // Hermite basis: values at both ends, slopes (per unit s, hence * span) at both ends.
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * from.value + h10 * span * from.outTangent + h01 * to.value + h11 * span * to.inTangent;
        }
    }
}
