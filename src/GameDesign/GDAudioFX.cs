/*
 * Plays a configured sound event through an audio component that is found lazily: the effect's own
 * component, one it adds to itself, or the owner object's. Play, Stop and SetParameter each call
 * LinkToAudioObject first, which caches the component once found. Play is also filtered by
 * isAllowedToPlay, which can block the front end and applies a probability roll and a skip
 * counter. Start hides the object when it neither owns nor carries an audio component, and
 * LinkToAudioObject makes it active again if it must add one.
 */
using UnityEngine;
using Engine;
using Engine.Audio;

namespace GameDesign
{
    [DebugLogOptions(0xC95BAE, typeof(GDAudioFX), ShowLog = DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator = true, ShowPropertyLayout = true)]
    public class GDAudioFX : GDFX
    {
        [SerializeField]
        protected bool m_OwnAudioObject;
        [SerializeField]
        protected GDAudioComponent.EMode m_audioComponentModeIfStandalone;
        [SerializeField]
        protected bool m_onlyOnceAtATime;
        [SerializeField]
        protected bool m_enabledInFrontEnd;
        /// <summary>
        /// Number of plays to drop between successful plays; 0 lets every allowed play through.
        /// </summary>
        [SerializeField]
        protected int m_skip;
        [SerializeField]
        protected Engine.Audio.SoundEvent m_soundEvent = new Engine.Audio.SoundEvent();

        /// <summary>
        /// Only applied to a component this effect creates; owned or found components keep their
        /// own setting.
        /// </summary>
        [SerializeField]
        protected float m_dynamicReleaseDistance = 100.0f;
        /// <summary>
        /// Chance, from 0 to 1, that a play is allowed; a value of 1 or more skips the roll.
        /// </summary>
        [SerializeField]
        protected float m_probability = 1.0f;

        private GDAudioComponent m_audioComponent;

        /// <summary>
        /// Plays still to drop before the next one goes through; isAllowedToPlay counts it down.
        /// </summary>
        private int m_skipCounter;
        private bool m_hasAudioComponentOnThisObject = false;
        /// <summary>
        /// When set, Start leaves the object active, and any component created here is given the
        /// same flag.
        /// </summary>
        public bool NeverDisableGameobject;

        
        public bool OnlyOnceAtATime
        {
            get { return m_onlyOnceAtATime; }
            set { m_onlyOnceAtATime = value; }
        }
        
        public override bool IsPlaying
        {
            get{
                // A loop reports whether it is still sounding. A one-shot reports its event state
                // only when m_onlyOnceAtATime is set; otherwise it always reports false.
                if (SoundEvent.IsALoop)
                    return IsLoopPlaying;
                else if (m_onlyOnceAtATime)
                    return  IsEventPlaying;
                else
                    return false;
            }
        }
        public bool IsLoopPlaying
        {
            // False until LinkToAudioObject has found or made a component.
            get { return m_audioComponent == null ? false : m_audioComponent.IsLoopPlaying(m_soundEvent.Description); }
        }
        public bool IsEventPlaying
        {
            get { return m_audioComponent == null ? false : m_audioComponent.IsEventPlaying(m_soundEvent.Description); }
        }
        public SoundEvent SoundEvent
        {
            get { return m_soundEvent; }
        }

        public override bool IsALoop
        {
            // A non-looping sound event is never a loop, whatever the auto-stop setting.
            get { return m_soundEvent.IsALoop ? base.IsALoop : false; }
        }
        public override bool IsCullable
        {
            get { return false; }
        }

        public override void Awake()
        {
            base.Awake();

            if (m_skip > 0)
            {
                // Integer Random.Range excludes its upper bound, hence the +1. With m_skip 2 the
                // counter starts at 0, 1 or 2, which spreads out the first plays of effects that
                // share a skip value.
                m_skipCounter = Random.Range(0, m_skip + 1);
            }
        }
        public override void Start()
        {
            base.Start();

            m_hasAudioComponentOnThisObject = GetComponent<GDAudioComponent>() != null;
            // An object with no audio component to play through is hidden until LinkToAudioObject
            // needs it.
            if (!m_OwnAudioObject && !m_hasAudioComponentOnThisObject && !NeverDisableGameobject)
            {
                gameObject.SetActive(false);
            }
        }

        private bool LinkToAudioObject()
        {
            // Once a component is cached the lookup is skipped, so later changes to the ownership
            // flags have no effect.
            if (m_audioComponent == null)
            {
                if (m_OwnAudioObject)
                {
                    // The FX is its own Audio Object: create an local instance
                    m_audioComponent = GetComponent<GDAudioComponent>();
                    if (m_audioComponent == null)
                    {
                        // Start may have hidden the object, so it is made active again before the
                        // standalone component is added and initialised.
                        if (!gameObject.activeSelf)
                        {
                            gameObject.SetActive(true);
                        }
                        var standalone = gameObject.AddComponent<GDStandaloneAudioComponent>();
                        m_audioComponent = standalone;
                        // Mode and release distance are set before Initialise is called.
                        m_audioComponent.Mode = m_audioComponentModeIfStandalone;
                        m_audioComponent.DynamicReleaseDistance = m_dynamicReleaseDistance;
                        standalone.Initialise();
                        m_hasAudioComponentOnThisObject = true;
                        if (NeverDisableGameobject)
                        {
                            m_audioComponent.NeverDisableGameobject = true;
                        }
                    }
                }
                else if (m_ownerObject != null && m_ownerObject.AudioComponent != null)
                {
                    // When the effect does not own its audio, the owner's shared component is used
                    // first.
                    m_audioComponent = m_ownerObject.AudioComponent;
                }
                else
                {
                    // With no owner component, a component on this object is used, or a standalone
                    // one is added exactly as in the owned case.
                    m_audioComponent = GetComponent<GDAudioComponent>();
                    if (m_audioComponent == null)
                    {
                        if (!gameObject.activeSelf)
                        {
                            gameObject.SetActive(true);
                        }
                        var standalone = gameObject.AddComponent<GDStandaloneAudioComponent>();
                        m_audioComponent = standalone;
                        m_audioComponent.Mode = m_audioComponentModeIfStandalone;
                        m_audioComponent.DynamicReleaseDistance = m_dynamicReleaseDistance;
                        standalone.Initialise();
                        m_hasAudioComponentOnThisObject = true;
                        if (NeverDisableGameobject)
                        {
                            m_audioComponent.NeverDisableGameobject = true;
                        }
                    }
                }
            }
            // False only when no component could be found or made.
            return m_audioComponent != null;
        }

        public override void Play()
        {
            base.Play();

            // The link runs before the filter, so a play that the filter blocks still creates the
            // component.
            if (LinkToAudioObject() && isAllowedToPlay())
            {
                m_audioComponent.PlayEvent(m_soundEvent.Description, this);
            }
        }
        public override void Stop()
        {
            base.Stop();

            // Stop does not go through isAllowedToPlay, so it reaches the component on every call.
            if (LinkToAudioObject())
            {
                m_audioComponent.StopEvent(m_soundEvent.Description);
            }
        }
        
        public void SetParameter(SoundParameterId parameterId, float value)
        {
            // An invalid parameter id returns before any component lookup or creation.
            if (!parameterId.IsValid())
            {
                return;
            }

            if (LinkToAudioObject())
            {
                m_audioComponent.SetParameter(parameterId, value);
            }
        }
        
        public bool isAllowedToPlay()
        {
            // The front-end check comes first and leaves the skip counter untouched.
            if (!m_enabledInFrontEnd && AudioSystem.IsFrontEnd())
            {
                return false;
            }
            // A failed roll also leaves the skip counter unchanged.
            if (m_probability < 1 && Random.Range(0.0f, 1.0f) >= m_probability)
            {
                return false;
            }
            else if (m_skipCounter > 0)
            {
                // Trace with m_skip 2 and the counter at 0: that call plays and resets the counter
                // to 2, the next two calls are dropped, and the fourth plays.
                --m_skipCounter;
                return false;
            }
            else
            {
                // Reset after each successful play, so exactly m_skip plays are dropped before the
                // next one.
                m_skipCounter = m_skip;
            }
            return true;
        }
    }
}
