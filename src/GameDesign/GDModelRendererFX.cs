/*
 * On Play, enables or disables MeshRenderers in the direction chosen by m_actionOnPlay, and sets
 * the opposite on Stop. Awake picks either this object's renderer or all child renderers and saves
 * each one's enabled flag, which ResetFX restores.
 */
using UnityEngine;

namespace GameDesign
{
    [RequireComponent(typeof(MeshFilter))]
    public class GDModelRendererFX : GDFX
    {
        protected enum EActionOnPlay
        {
            EnableMeshRenderer,
            DisableMeshRenderer
        }
        [SerializeField]
        protected EActionOnPlay m_actionOnPlay;
        [SerializeField]
        protected bool m_applyToChildModelRenderers;

        protected bool[] m_isEnabledByDefault;
        protected bool m_isEnabled;
        protected MeshRenderer[] m_meshRenderers;

        public override bool IsPlaying
        {
            get { return m_isEnabled; }
        }

        public override void Play()
        {
            base.Play();

            if (!m_isEnabled)
            {
                var meshRendererCount = m_meshRenderers.Length;
                for (int i = 0; i < meshRendererCount; ++i)
                {
                    // All renderers get the same value, so with DisableMeshRenderer, Play hides
                    // them all.
                    m_meshRenderers[i].enabled = m_actionOnPlay == EActionOnPlay.EnableMeshRenderer;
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
                    // Sets the opposite of Play, not the saved defaults.
                    m_meshRenderers[i].enabled = m_actionOnPlay != EActionOnPlay.EnableMeshRenderer;
                }

                m_isEnabled = false;
            }
        }

        public override void Awake()
        {
            m_isEnabled = false;

            if (m_applyToChildModelRenderers)
            {
                m_meshRenderers = GetComponentsInChildren<MeshRenderer>();
            }
            else
            {
                m_meshRenderers = new MeshRenderer[1] { GetComponent<MeshRenderer>() };
            }

            var meshRendererCount = m_meshRenderers.Length;
            m_isEnabledByDefault = new bool[meshRendererCount];
            for (int i = 0; i < meshRendererCount; ++i)
            {
                // Snapshot taken once at Awake, indexed like m_meshRenderers.
                m_isEnabledByDefault[i] = m_meshRenderers[i].enabled;
            }

            base.Awake();
        }
        public override void ResetFX()
        {
            var meshRendererCount = m_meshRenderers.Length;
            for (int i = 0; i < meshRendererCount; ++i)
            {
                // m_isEnabled is cleared after the restore so that the Stop run by base.ResetFX
                // finds nothing to undo.
                m_meshRenderers[i].enabled = m_isEnabledByDefault[i];
            }
            m_isEnabled = false;

            base.ResetFX();
        }
    }
}
