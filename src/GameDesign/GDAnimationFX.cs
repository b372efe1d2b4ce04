/*
 * Drives an Animator as an effect. Play sets the speed, can set a parameter and can jump to a
 * named state; Stop can set a second parameter. Awake records the layer 0 state the Animator
 * starts in, and IsPlaying stays true until the Animator is back in that state, so an exit
 * animation still counts as playing. Clear snaps the Animator back to that recorded state. Awake
 * must run before Play, Stop or Clear, because they use the Animator it fetches.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    [RequireComponent(typeof(Animator))]
    public class GDAnimationFX : GDFX
    {
        [SerializeField]
        private float m_animationSpeed = 1;
        [SerializeField]
        private bool m_setParameterOnPlay = true;
        [SerializeField]
        private GDAnimationParameter m_onPlayParameter = new GDAnimationParameter(true);
        [SerializeField]
        private bool m_setParameterOnStop;
        [SerializeField]
        private GDAnimationParameter m_onStopParameter = new GDAnimationParameter(false);
        [SerializeField]
        private bool m_forceStateOnPlay;
        [SerializeField]
        private bool m_allowRestart;
        [SerializeField]
        private bool m_waitUntilFinished;
        [SerializeField]
        private string m_playStateName = string.Empty;

        protected Animator m_animator;
        private bool m_isPlaying;
        private int m_playState;
        private int m_defaultStateHash;

        public override bool IsPlaying
        {
            // True from Play until Stop, and after that for as long as layer 0 is in any state
            // other than the one recorded at Awake.
            get { return m_isPlaying || !IsInDefaultState; }
        }
        public Animator Animator
        {
            get { return m_animator; }
        }
        public bool IsInDefaultState
        {
            get
            {
                // With no Animator there is nothing to wait on, so the effect counts as at rest.
                return m_animator != null
                    ? m_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == m_defaultStateHash
                    : true;
            }
        }
        public bool WaitUntilFinished
        {
            get { return m_waitUntilFinished; }
        }
        public override bool IsALoop
        {
            // Only an effect that sets a parameter on Stop and is not auto-stopped counts as a
            // loop; in every other case this is false, whatever the base rule says.
            get { return m_setParameterOnStop ? !AutoStop : false; }
        }
        public override bool IsCullable
        {
            get { return false; }
        }

        public override void Play()
        {
            base.Play();

            // A second Play while playing is ignored unless restarts are allowed; with a restart
            // the parameter is set again and the forced state restarts from normalised time 0.
            if (!m_isPlaying || m_allowRestart)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }

                m_animator.speed = m_animationSpeed;

                if (m_setParameterOnPlay)
                {
                    m_onPlayParameter.Set(m_animator);
                }
                if (m_forceStateOnPlay)
                {
                    m_animator.Play(m_playState, 0, 0.0f);
                }

                m_isPlaying = true;
            }
        }
        public override void Stop()
        {
            base.Stop();

            if (m_isPlaying)
            {
                if (gameObject.activeSelf && m_setParameterOnStop)
                {
                    m_onStopParameter.Set(m_animator);
                }

                m_isPlaying = false;
            }
        }
        public override void SetAnimationParameter(GDAnimationParameter parameter)
        {
            parameter.Set(m_animator);
        }
        public override void Awake()
        {
            m_animator = GetComponent<Animator>();
            // The default state is whichever state layer 0 is in at Awake; IsInDefaultState and
            // Clear both compare against this hash.
            m_defaultStateHash = m_animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            // Hash of the configured state name, used by Play only when m_forceStateOnPlay is set.
            m_playState = Animator.StringToHash(m_playStateName);

            base.Awake();
        }
        public override void Clear()
        {
            base.Clear();

            // base.Clear runs Stop first, so the stop parameter is set before the Animator is
            // snapped back to the default state.
            m_animator.Play(m_defaultStateHash, 0, 0.0f);
            m_isPlaying = false;
        }
        public override void ResetFX()
        {
            m_isPlaying = false;

            base.ResetFX();
        }
    }
}
