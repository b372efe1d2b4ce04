using System.Collections.Generic;
using Engine.Audio;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The sound emitter of an object: it plays one sound event per description asked for, and
    /// keeps the parameter values set on it, which the sounds it plays are heard with.
    /// </summary>
    public class GDAudioComponent : MonoBehaviour
    {
        /// <summary>
        /// How the audio engine treats the emitter: a static one stays where it is, a dynamic one
        /// follows its object and is released beyond its release distance.
        /// </summary>
        public enum EMode
        {
            Static,
            Dynamic
        }

        [SerializeField]
        private EMode m_mode;
        [SerializeField]
        private float m_dynamicReleaseDistance = 100.0f;

        /// <summary>
        /// Keeps the object active when this emitter has nothing left to play (see
        /// <see cref="GDStandaloneAudioComponent"/>).
        /// </summary>
        public bool NeverDisableGameobject;

        private readonly List<SoundEvent> m_events = new List<SoundEvent>();
        private readonly Dictionary<int, float> m_parameters = new Dictionary<int, float>();

        public EMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }
        public float DynamicReleaseDistance
        {
            get { return m_dynamicReleaseDistance; }
            set { m_dynamicReleaseDistance = value; }
        }

        /// <summary>
        /// Plays the described sound; the source is the FX that asks for it.
        /// </summary>
        public virtual void PlayEvent(SoundEventDescription description, GDAudioFX source)
        {
            SoundEvent soundEvent = FindEvent(description);
            if (soundEvent == null)
            {
                soundEvent = new SoundEvent(description);
                m_events.Add(soundEvent);
            }
            soundEvent.Play();
        }

        public void StopEvent(SoundEventDescription description)
        {
            SoundEvent soundEvent = FindEvent(description);
            if (soundEvent != null)
            {
                soundEvent.Stop(false);
            }
        }

        public bool IsLoopPlaying(SoundEventDescription description)
        {
            SoundEvent soundEvent = FindEvent(description);
            return soundEvent != null && soundEvent.IsALoop && soundEvent.IsPlaying;
        }

        public bool IsEventPlaying(SoundEventDescription description)
        {
            SoundEvent soundEvent = FindEvent(description);
            return soundEvent != null && soundEvent.IsPlaying;
        }

        public void SetParameter(SoundParameterId parameterId, float value)
        {
            m_parameters[parameterId.NameHash] = value;
        }

        /// <summary>
        /// The parameter's value on this emitter, or 0 when it was never set.
        /// </summary>
        public float GetParameter(SoundParameterId parameterId)
        {
            float value;
            return m_parameters.TryGetValue(parameterId.NameHash, out value) ? value : 0.0f;
        }

        /// <summary>
        /// True while any event of this emitter plays.
        /// </summary>
        protected bool IsAnyEventPlaying()
        {
            for (int i = 0; i < m_events.Count; ++i)
            {
                if (m_events[i].IsPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forgets the events played so far, as a new emitter.
        /// </summary>
        protected void ClearEvents()
        {
            for (int i = 0; i < m_events.Count; ++i)
            {
                m_events[i].Stop(true);
            }
            m_events.Clear();
        }

        private SoundEvent FindEvent(SoundEventDescription description)
        {
            for (int i = 0; i < m_events.Count; ++i)
            {
                if (m_events[i].Description.Equals(description))
                {
                    return m_events[i];
                }
            }
            return null;
        }
    }
}
