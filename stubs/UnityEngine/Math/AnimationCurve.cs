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

        /// <summary>
        /// The straight line between two keys (their tangents are its slope); a zero time span gives
        /// flat tangents.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>
        /// The smooth step between two keys: both tangents flat, so it eases out of the first and into
        /// the second.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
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

        /// <summary>
        /// The curve's value at the time: cubic Hermite between the two keys around it, using the
        /// first key's outTangent and the second's inTangent; the end values outside the keys, 0
        /// for a curve without keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            Keyframe last = m_keys[m_keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (m_keys[i].time < time)
            {
                ++i;
            }
            Keyframe k0 = m_keys[i - 1];
            Keyframe k1 = m_keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value
                + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
