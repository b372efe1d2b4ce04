// Stand-in for the Unity engine: ParticleSystem. Particles are counted, not drawn: each is born at a
// time of the frame loop's clock and dies when its lifetime has passed.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Emits particles at its rate from Play for its duration (again and again when it loops), plus
    /// those emitted on demand. Unity's defaults: a 5 s looping emission of 10 particles a second,
    /// each living 5 s, started when its object becomes active (playOnAwake); it stops and loses its
    /// particles when its object becomes inactive. The calls that take withChildren also act on the
    /// systems of the child objects.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Overrides for particles emitted by hand; none are used, so they get the system's settings.
        /// </summary>
        public struct EmitParams
        {
        }

        private float m_duration = 5f;
        private float m_startLifetime = 5f;
        private float m_emissionRate = 10f;
        private bool m_isEmitting;
        private float m_playTime;
        private int m_emittedSincePlay;
        private readonly List<float> m_deathTimes = new List<float>();

        public bool loop { get; set; } = true;

        public bool playOnAwake { get; set; } = true;

        /// <summary>The particles of this system alive now.</summary>
        public int particleCount
        {
            get
            {
                Advance();
                return m_deathTimes.Count;
            }
        }

        public void Play()
        {
            Play(true);
        }

        /// <summary>
        /// Starts emitting from now; a system already emitting goes on as it was.
        /// </summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.Advance();
                if (!system.m_isEmitting)
                {
                    system.m_isEmitting = true;
                    system.m_playTime = Time.time;
                    system.m_emittedSincePlay = 0;
                }
            }
        }

        /// <summary>
        /// Stops emitting (with the child systems); the particles alive live on to their end.
        /// </summary>
        public void Stop()
        {
            foreach (ParticleSystem system in Systems(true))
            {
                system.Advance();
                system.m_isEmitting = false;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// Removes every particle alive; emission goes on if it was running.
        /// </summary>
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.Advance();
                system.m_deathTimes.Clear();
            }
        }

        /// <summary>
        /// Adds count particles born now, whether the system plays or not.
        /// </summary>
        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count; i++)
            {
                m_deathTimes.Add(Time.time + m_startLifetime);
            }
        }

        public void Emit(EmitParams emitParams, int count)
        {
            Emit(count);
        }

        /// <summary>
        /// True while this system or a child one emits or has a particle alive.
        /// </summary>
        public bool IsAlive()
        {
            foreach (ParticleSystem system in Systems(true))
            {
                system.Advance();
                if (system.m_isEmitting || system.m_deathTimes.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A system that plays on awake starts again each time its object becomes active.
        /// </summary>
        internal void OnObjectActivated()
        {
            if (playOnAwake)
            {
                Play(false);
            }
        }

        /// <summary>
        /// A system whose object becomes inactive stops, and its particles go.
        /// </summary>
        internal void OnObjectDeactivated()
        {
            m_isEmitting = false;
            m_deathTimes.Clear();
        }

        private List<ParticleSystem> Systems(bool withChildren)
        {
            List<ParticleSystem> systems = new List<ParticleSystem>();
            if (withChildren)
            {
                systems.AddRange(GetComponentsInChildren<ParticleSystem>());
            }
            else
            {
                systems.Add(this);
            }
            return systems;
        }

        /// <summary>
        /// Brings the particles up to the clock: those emitted at the rate since the last call are
        /// born at their times, a one-shot emission ends after its duration, and the particles whose
        /// lifetime has passed die.
        /// </summary>
        private void Advance()
        {
            float now = Time.time;
            if (m_isEmitting && m_emissionRate > 0f)
            {
                float end = loop ? now : Mathf.Min(now, m_playTime + m_duration);
                int emitted = (int)System.Math.Floor((end - m_playTime) * m_emissionRate) + 1;
                for (int i = m_emittedSincePlay; i < emitted; i++)
                {
                    float death = m_playTime + i / m_emissionRate + m_startLifetime;
                    if (death > now)
                    {
                        m_deathTimes.Add(death);
                    }
                }
                m_emittedSincePlay = emitted;
            }
            if (m_isEmitting && !loop && now >= m_playTime + m_duration)
            {
                m_isEmitting = false;
            }
            m_deathTimes.RemoveAll(death => death <= now);
        }
    }
}
