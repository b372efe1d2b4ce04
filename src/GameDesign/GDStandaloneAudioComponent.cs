using Engine.Audio;

namespace GameDesign
{
    /// <summary>
    /// The emitter an audio FX makes for itself at run time. Once initialised it switches its
    /// object off when it has nothing left to play, unless told never to, and back on to play.
    /// </summary>
    public class GDStandaloneAudioComponent : GDAudioComponent
    {
        private bool m_isInitialised;

        /// <summary>
        /// Readies the emitter once its mode and release distance are set: it starts with no events.
        /// </summary>
        public void Initialise()
        {
            ClearEvents();
            m_isInitialised = true;
        }

        public override void PlayEvent(SoundEventDescription description, GDAudioFX source)
        {
            if (m_isInitialised && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            base.PlayEvent(description, source);
        }

        void Update()
        {
            if (m_isInitialised && !NeverDisableGameobject && !IsAnyEventPlaying())
            {
                gameObject.SetActive(false);
            }
        }
    }
}
