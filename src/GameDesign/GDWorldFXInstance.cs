using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// One copy of a world FX prefab in the world-FX system's pool: the FX it played last, when it
    /// started, and when it is to be stopped if the asset forces a stop.
    /// </summary>
    public class GDWorldFXInstance
    {
        private readonly GameObject m_root;
        private readonly GDFX[] m_fx;
        private readonly List<GDFX> m_playedFX = new List<GDFX>();
        private bool m_hasPlayed;
        private double m_startTime;
        private bool m_forceStopPending;
        private double m_forceStopTime;

        public GDWorldFXInstance(GameObject root)
        {
            m_root = root;
            m_fx = root.GetComponentsInChildren<GDFX>();
        }

        public GameObject Root
        {
            get { return m_root; }
        }
        public double StartTime
        {
            get { return m_startTime; }
        }

        /// <summary>
        /// True while a forced stop is still to come or any FX it played still plays.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (m_forceStopPending)
                {
                    return true;
                }
                for (int i = 0; i < m_playedFX.Count; ++i)
                {
                    if (m_playedFX[i].IsPlaying)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Places the copy at the pose (under the parent, a moving platform or the system), scaled by
        /// the asset's scale, shows it and plays its FX: all of them, or those the asset names. A
        /// copy that played before has its FX reset first.
        /// </summary>
        public void Play(GDWorldFX worldFX, GenericTransform pose, Transform parent)
        {
            Transform transform = m_root.transform;
            transform.SetParent(parent, false);
            transform.position = pose.Position;
            transform.rotation = pose.Rotation;
            transform.localScale = pose.Scale * worldFX.Scale;
            m_root.SetActive(true);

            HashSet<int> names = null;
            if (!worldFX.PlayAllGDFXOnPrefab)
            {
                names = new HashSet<int>();
                StringArray specific = worldFX.PlaySpecificGDFX;
                for (int i = 0; i < specific.Length; ++i)
                {
                    names.Add(HashUtils.HashString(specific[i]));
                }
            }

            m_playedFX.Clear();
            for (int i = 0; i < m_fx.Length; ++i)
            {
                if (m_hasPlayed)
                {
                    m_fx[i].ResetFX();
                }
                if (names == null || names.Contains(m_fx[i].NameHash))
                {
                    m_fx[i].Play();
                    m_playedFX.Add(m_fx[i]);
                }
            }

            m_hasPlayed = true;
            m_startTime = GameTime.Time;
            m_forceStopPending = worldFX.ForceStop;
            m_forceStopTime = m_startTime + worldFX.ForceStopDuration;
        }

        /// <summary>
        /// The frame's check: stops the played FX once the forced stop is due, and hides the copy
        /// under the system's object once nothing of it plays.
        /// </summary>
        public void Update(Transform poolParent)
        {
            if (m_forceStopPending && GameTime.Time >= m_forceStopTime)
            {
                m_forceStopPending = false;
                for (int i = 0; i < m_playedFX.Count; ++i)
                {
                    m_playedFX[i].Stop();
                }
            }
            if (m_root.activeSelf && !IsPlaying)
            {
                m_root.SetActive(false);
                m_root.transform.SetParent(poolParent, false);
            }
        }
    }
}
