/*
 * Shows or hides its own GameObject: Play sets it active or inactive according to m_action, and
 * Stop does the reverse. ResetFX restores the Awake-time flag before the base reset runs Stop.
 */
using UnityEngine;

namespace GameDesign
{
    public class GDObjectActivationFX : GDFX
    {
        private enum Action
        {
            DisableOnPlay,
            EnableOnPlay,
        }

        [SerializeField]
        private Action m_action;

        private bool m_activeByDefault;

        public override bool IsPlaying
        {
            // Reads the object's own active flag, so it also reflects changes made elsewhere.
            get { return m_action == Action.EnableOnPlay ? gameObject.activeSelf : !gameObject.activeSelf; }
        }

        public override void Play()
        {
            base.Play();

            // There is no played-state guard, so every Play and every Stop sets the flag.
            gameObject.SetActive(m_action == Action.EnableOnPlay);
        }
        public override void Stop()
        {
            base.Stop();

            gameObject.SetActive(m_action != Action.EnableOnPlay);
        }

        public override void Awake()
        {
            m_activeByDefault = gameObject.activeSelf;

            base.Awake();
        }

        public override void ResetFX()
        {
            GameObject obj = gameObject;
            // Changes the flag only when it differs; base.ResetFX then calls Stop, which sets it
            // again from m_action.
            if (obj.activeSelf != m_activeByDefault)
            {
                obj.SetActive(m_activeByDefault);
            }

            base.ResetFX();
        }
    }

}
