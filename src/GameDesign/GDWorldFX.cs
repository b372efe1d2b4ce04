/*
 * Describes a world effect. It holds the prefab to spawn, how many may play at once, its scale,
 * optional forced stop timing, and a flag and names that choose which GDFX on the prefab play.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    [Engine.GameAsset(8, Category = "GameDesignWorldFX", PrefixWithType = true, RemovePrefix = "GDWorldFX")]
    public class GDWorldFX : GDElement
    {
        public GameObject FXPrefab { get { return m_FXPrefab; } }
        public bool ForceStop { get { return m_forceStop; } }
        public float ForceStopDuration { get { return m_forceStopDuration; } }
        public bool PlayAllGDFXOnPrefab { get { return m_playAllGDFXOnPrefab; } }
        public StringArray PlaySpecificGDFX { get { return m_playSpecificGDFX; } }
        public int PoolSize { get { return m_poolSize; } }
        public float Scale { get { return m_scale; } }

        [SerializeField] private GameObject m_FXPrefab;
        [SerializeField] private bool m_forceStop;
        [SerializeField] private float m_forceStopDuration;
        /// <summary>
        /// Defaults to 16 effects playing at once.
        /// </summary>
        [SerializeField]
        [Tooltip("Maximum number of FX that can be played at the same time.")]
        private int m_poolSize = 16;
        /// <summary>
        /// By default all GDFX on the prefab play, the specific list is empty and the scale is 1.
        /// </summary>
        [SerializeField] private bool m_playAllGDFXOnPrefab = true;
        [SerializeField] private StringArray m_playSpecificGDFX = new StringArray(0);
        [SerializeField] private float m_scale = 1.0f;
    }
}
