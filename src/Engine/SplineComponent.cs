using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A smooth path through its points (given in its transform's space): a Catmull-Rom curve,
    /// measured by length. Distances along it are in the transform's units; a looped spline wraps
    /// them round, an open one holds them at its ends. Positions and tangents are in world space.
    /// </summary>
    public class SplineComponent : MonoBehaviour
    {
        /// <summary>
        /// Samples of each span between two points, the straight pieces the length is measured by.
        /// </summary>
        private const int c_samplesPerSpan = 16;

        [SerializeField]
        private Vector3[] m_points = new Vector3[0];

        [SerializeField]
        private bool m_isLooped;

        private readonly List<Vector3> m_samples = new List<Vector3>();
        private readonly List<float> m_sampleDistances = new List<float>();

        public Transform Transform { get { return transform; } }

        public float GetLength()
        {
            BuildSamples();
            return m_sampleDistances.Count > 0 ? m_sampleDistances[m_sampleDistances.Count - 1] : 0.0f;
        }

        public Vector3 GetStart()
        {
            return GetPosition(0.0f);
        }

        public Vector3 GetPosition(float distance)
        {
            int index;
            float alpha;
            if (!FindSample(distance, out index, out alpha))
            {
                return transform.position;
            }
            return transform.TransformPoint(Vector3.Lerp(m_samples[index], m_samples[index + 1], alpha));
        }

        /// <summary>
        /// The unit direction of travel at that distance.
        /// </summary>
        public Vector3 GetTangent(float distance)
        {
            int index;
            float alpha;
            if (!FindSample(distance, out index, out alpha))
            {
                return transform.forward;
            }
            return transform.TransformDirection(m_samples[index + 1] - m_samples[index]).normalized;
        }

        /// <summary>
        /// The piece holding the distance (wrapped or held at the ends) and how far along it the
        /// distance lies; false for a spline of fewer than two points.
        /// </summary>
        private bool FindSample(float distance, out int index, out float alpha)
        {
            float length = GetLength();
            index = 0;
            alpha = 0.0f;
            if (m_samples.Count < 2)
            {
                return false;
            }
            distance = m_isLooped && length > 0.0f ? distance.Mod(length) : Mathf.Clamp(distance, 0.0f, length);
            while (index < m_samples.Count - 2 && m_sampleDistances[index + 1] < distance)
            {
                ++index;
            }
            float pieceLength = m_sampleDistances[index + 1] - m_sampleDistances[index];
            alpha = pieceLength > 0.0f ? (distance - m_sampleDistances[index]) / pieceLength : 0.0f;
            return true;
        }

        /// <summary>
        /// Samples the curve once, when first measured (a spline of a prefab asset never wakes).
        /// </summary>
        private void BuildSamples()
        {
            if (m_samples.Count > 0 || m_points.Length < 2)
            {
                return;
            }
            int spans = m_isLooped ? m_points.Length : m_points.Length - 1;
            for (int span = 0; span < spans; ++span)
            {
                Vector3 p0 = PointAt(span - 1);
                Vector3 p1 = PointAt(span);
                Vector3 p2 = PointAt(span + 1);
                Vector3 p3 = PointAt(span + 2);
                for (int sample = 0; sample < c_samplesPerSpan; ++sample)
                {
                    AddSample(CatmullRom(p0, p1, p2, p3, (float)sample / c_samplesPerSpan));
                }
            }
            AddSample(PointAt(spans));
        }

        private void AddSample(Vector3 sample)
        {
            float distance = m_samples.Count > 0 ? m_sampleDistances[m_samples.Count - 1] + (sample - m_samples[m_samples.Count - 1]).magnitude : 0.0f;
            m_samples.Add(sample);
            m_sampleDistances.Add(distance);
        }

        /// <summary>
        /// The point of that index: wrapped round on a loop, else the end points repeated.
        /// </summary>
        private Vector3 PointAt(int index)
        {
            int count = m_points.Length;
            return m_isLooped ? m_points[((index % count) + count) % count] : m_points[Mathf.Clamp(index, 0, count - 1)];
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2.0f * p1 + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t2 + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t3);
        }
    }
}
