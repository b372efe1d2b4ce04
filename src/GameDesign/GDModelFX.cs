/*
 * Replaces the mesh on this object's MeshFilter, or on all child MeshFilters, on Play, and
 * restores the meshes recorded at Awake on Stop; ResetFX just stops. Meshes are set through
 * sharedMesh throughout.
 */
using UnityEngine;

namespace GameDesign
{
    [RequireComponent(typeof(MeshFilter))]
    public class GDModelFX : GDFX
    {
        [SerializeField]
        protected Mesh m_mesh;
        [SerializeField]
        protected bool m_applyToChildModels;

        protected bool m_isEnabled;
        protected MeshFilter[] m_meshFilters;
        protected Mesh[] m_initialMeshs;

        public override bool IsPlaying
        {
            get { return m_isEnabled; }
        }
        public Mesh Mesh
        {
            get { return m_mesh; }
        }

        public override void Play()
        {
            base.Play();

            // Further Play calls do nothing until Stop.
            if (!m_isEnabled)
            {
                var meshFilterCount = m_meshFilters.Length;
                for (int i = 0; i < meshFilterCount; ++i)
                {
                    // Every filter is pointed at the same mesh asset.
                    m_meshFilters[i].sharedMesh = m_mesh;
                }

                m_isEnabled = true;
            }
        }
        public override void Stop()
        {
            base.Stop();

            if (m_isEnabled)
            {
                var meshFilterCount = m_meshFilters.Length;
                for (int i = 0; i < meshFilterCount; ++i)
                {
                    // m_initialMeshs is indexed like m_meshFilters.
                    m_meshFilters[i].sharedMesh = m_initialMeshs[i];
                }

                m_isEnabled = false;
            }
        }

        public override void Awake()
        {
            m_isEnabled = false;

            if (m_applyToChildModels)
            {
                // Includes this object's filter, which RequireComponent ensures is present.
                m_meshFilters = GetComponentsInChildren<MeshFilter>();
                m_initialMeshs = new Mesh[m_meshFilters.Length];
                int meshFilterCount = m_meshFilters.Length;
                for (int i = 0; i < meshFilterCount; ++i)
                {
                    m_initialMeshs[i] = m_meshFilters[i].sharedMesh;
                }
            }
            else
            {
                m_meshFilters = new MeshFilter[1];
                m_initialMeshs = new Mesh[1];
                m_meshFilters[0] = GetComponent<MeshFilter>();
                // The shared mesh is recorded so Stop restores the original asset.
                m_initialMeshs[0] = m_meshFilters[0].sharedMesh;
            }

            base.Awake();
        }
        public override void ResetFX()
        {
            Stop();
        }
    }
}
