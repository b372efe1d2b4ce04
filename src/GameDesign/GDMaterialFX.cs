/*
 * On Play, replaces the material on one or many MeshRenderers with a private copy of a configured
 * material; on Stop, puts back the shared materials recorded at Awake. The copy is made in Awake,
 * exposed through Material so callers can change its properties, and destroyed in OnDestroy.
 * Renderers and their saved materials are parallel arrays filled once by
 * PopulateInitialDataOnAwake, which subclasses can override.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDMaterialFX : GDFX
    {
        [SerializeField]
        protected Material m_material;
        [SerializeField]
        protected bool m_allowRestart;
        [SerializeField]
        protected bool m_applyToChildModels;

        protected bool m_isEnabled;
        protected MeshRenderer[] m_meshRenderers;
        protected Material[] m_initialMaterials;
        protected Material m_materialCopy;

        public override bool IsPlaying
        {
            get { return m_isEnabled; }
        }
        public Material Material
        {
            get { return m_materialCopy; }
        }

        public override void Play()
        {
            base.Play();

            // With m_allowRestart the copy is assigned again even while playing.
            if (!m_isEnabled || m_allowRestart)
            {
                var meshRendererCount = m_meshRenderers.Length;
                for (int i = 0; i < meshRendererCount; ++i)
                {
                    m_meshRenderers[i].material = m_materialCopy;
                }

                m_isEnabled = true;
            }
        }
        public override void Stop()
        {
            base.Stop();

            if (m_isEnabled)
            {
                var meshRendererCount = m_meshRenderers.Length;
                for (int i = 0; i < meshRendererCount; ++i)
                {
                    // Indices match those filled in PopulateInitialDataOnAwake.
                    m_meshRenderers[i].material = m_initialMaterials[i];
                }

                m_isEnabled = false;
            }
        }

        public override void Awake()
        {
            m_isEnabled = false;

            // A new Material built from m_material, so property changes made here leave the asset
            // untouched.
            m_materialCopy = new Material(m_material);

            // Must run before Play or Stop, which read both arrays.
            PopulateInitialDataOnAwake();

            base.Awake();
        }

        public override void OnDestroy()
        {
            // The copy belongs to this effect and is destroyed with it.
            Destroy(m_materialCopy);

            base.OnDestroy();
        }

        public override void Start()
        {
            base.Start();
        }

        protected virtual void PopulateInitialDataOnAwake()
        {
            if (m_applyToChildModels)
            {
                // Includes this object's own renderer when it has one.
                m_meshRenderers = GetComponentsInChildren<MeshRenderer>();
                m_initialMaterials = new Material[m_meshRenderers.Length];
                int meshRendererCount = m_meshRenderers.Length;
                for (int i = 0; i < meshRendererCount; ++i)
                {
                    // The shared material is kept, so no instance is made and Stop puts back
                    // the original.
                    m_initialMaterials[i] = m_meshRenderers[i].sharedMaterial;
                }
            }
            else
            {
                m_meshRenderers = new MeshRenderer[1];
                m_initialMaterials = new Material[1];
                // Without child models there is exactly one entry, this object's renderer, so Play
                // and Stop touch only index 0.
                m_meshRenderers[0] = GetComponent<MeshRenderer>();
                m_initialMaterials[0] = m_meshRenderers[0].sharedMaterial;
            }
        }

        public override void ResetFX()
        {
            Stop();

            base.ResetFX();
        }
    }
}
