/*
 * Wraps a ParticleSystem. Play and Emit make the GameObject active and register StaggeredUpdate
 * with the pooled ParticleFXDisabling updates; each tick hides the object again once the system
 * has no live particles. Emission can be throttled by a cooldown. IsPlaying asks the system
 * whether it is alive; m_isPlaying only stops a looping system from restarting and stops Stop from
 * running twice. Prewarm plays, stops and clears the system once per instance.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
    [RequireComponent(typeof(ParticleSystem))]
    public class GDParticlesFX : GDFX
    {
        [SerializeField]
        [Tooltip("Cooldown used to limit particle emission. 0 = disabled")]
        private float m_emitCooldown;

        [SerializeField]
        [Tooltip("If true will call SetActive on the game object (uncheck and handle visibility manually for optimisations)")]
        private bool m_manageVisibility = true;
        
        protected ParticleSystem m_particleSystem;


        /// <summary>
        /// Read from the system at Awake, so later changes to the system's loop flag are not seen.
        /// </summary>
        private bool m_isLooping;
        private bool m_isPlaying;
        /// <summary>
        /// Game time of the last accepted emit; it starts at 0, so the first emit is accepted once
        /// game time reaches the cooldown.
        /// </summary>
        private double m_emitTime;
        private bool m_isPrewarmed;

        public override bool IsPlaying
        {
            // Alive includes particles still fading after Stop, so a stopped system keeps
            // reporting playing until its last particle dies.
            get { return m_particleSystem.IsAlive(); }
        }
        public override bool IsALoop
        {
            // A non-looping system is never a loop; a looping one still follows the base auto-stop
            // rule.
            get { return m_isLooping ? base.IsALoop : false; }
        }

        public ParticleSystem ParticleSystem
        {
            get { return m_particleSystem; }
        }
        public override void Play()
        {
            // Activated before base.Play so the auto-stop check sees an active object.
            ActivateGameObject();

            base.Play();

            if (m_particleSystem != null)
            {
                // A looping system that is already playing is left alone; a non-looping one
                // restarts on every Play.
                if (!m_isLooping || !m_isPlaying)
                {
                    m_isPlaying = true;
                    m_particleSystem.Play();
                }
            }
        }
        public override void Stop()
        {
            base.Stop();

            if (m_particleSystem != null && m_isPlaying)
            {
                m_isPlaying = false;
                // Stop lets live particles finish, and StaggeredUpdate hides the object later.
                m_particleSystem.Stop();
            }
        }
        public override void Clear()
        {
            // Unlike Stop, this removes live particles at once, including those of child systems,
            // and does not go through base.Stop.
            if (m_particleSystem != null)
            {
                m_isPlaying = false;
                m_particleSystem.Stop();
                m_particleSystem.Clear(true);
            }
        }
        public override void ResetFX()
        {
            // Only clears the system; GDFX.ResetFX is not called.
            Clear();
        }
        /// <summary>
        /// Runs once per instance. It activates the object for a moment and plays, stops and clears
        /// the system at once, so that the first real play has its work already done.
        /// </summary>
        public override void Prewarm()
        {
            if (!m_isPrewarmed)
            {
                m_isPrewarmed = true;

                // The earlier active flag is restored afterwards, so a hidden effect stays hidden.
                bool wasActive = gameObject.activeSelf;
                gameObject.SetActive(true);

                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                int rendererCount = renderers.Length;
                for (int i = 0; i < rendererCount; ++i)
                {
                    Renderer renderer = renderers[i];
                    renderer.GetHashCode();
                }

                // true also plays child systems.
                m_particleSystem.Play(true);
                m_particleSystem.Stop();
                m_particleSystem.Clear();

                if (!wasActive)
                {
                    gameObject.SetActive(false);
                }
            }
        }
		
        public override void Awake()
        {
            m_particleSystem = GetComponent<ParticleSystem>();
            m_isLooping = m_particleSystem.loop;

            // The object is hidden only when neither the effect nor the system plays on awake, and
            // only if visibility is managed.
            if (!PlayOnAwake && !m_particleSystem.playOnAwake)
            {
                if (m_manageVisibility)
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (m_particleSystem.playOnAwake)
                {
                    // The system starts itself, so the flag is set to match.
                    m_isPlaying = true;
                }

                // Subscribed so the object is hidden once the initial play dies out.
                GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, StaggeredUpdate);
            }

            base.Awake();
        }
        public override void OnDestroy()
        {
            GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, StaggeredUpdate);

            base.OnDestroy();
        }
        public override void Emit(int count)
        {
            if (m_particleSystem != null)
            {
                // A cooldown of 0 means no throttle.
                if (m_emitCooldown == 0)
                {
                    ActivateGameObject();
                    m_particleSystem.Emit(count);
                }
                else
                {
                    double tNow = GameTime.Time;
                    // Example: cooldown 0.5 with the last emit at 3.0. A call at 3.3 gives 0.3 and
                    // is dropped; a call at 3.6 gives 0.6, emits and records 3.6.
                    float elapsed = (float)(tNow - m_emitTime);
                    if (elapsed >= m_emitCooldown)
                    {
                        ActivateGameObject();
                        m_emitTime = tNow;
                        // Dropped calls do not move m_emitTime, so bursts are held to one emit per
                        // cooldown.
                        m_particleSystem.Emit(count);
                    }
                }
            }
        }
        public override void Emit(ParticleSystem.EmitParams emitParams, int count)
        {
            if (m_particleSystem != null)
            {
                // Uses the same throttle and the same m_emitTime as the count-only overload, so
                // each overload's emits also throttle the other.
                if (m_emitCooldown == 0)
                {
                    ActivateGameObject();
                    m_particleSystem.Emit(emitParams, count);
                }
                else
                {
                    double tNow = GameTime.Time;
                    float elapsed = (float)(tNow - m_emitTime);
                    if (elapsed >= m_emitCooldown)
                    {
                        ActivateGameObject();
                        m_emitTime = tNow;
                        m_particleSystem.Emit(emitParams, count);
                    }
                }
            }
        }

        public override void StaggeredUpdate()
        {
            // Hides the object and unsubscribes once no particles remain.
            if (m_particleSystem != null && !m_particleSystem.IsAlive())
            {
                DeactivateGameObject();
            }
        }

        private void ActivateGameObject()
        {
            if (m_manageVisibility)
            {
                gameObject.SetActive(true);
            }

            // Subscribed on every activation; DeactivateGameObject removes the subscription.
            GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, StaggeredUpdate);
        }
        private void DeactivateGameObject()
        {
            // Unsubscribes even when visibility is not managed.
            GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.ParticleFXDisabling, StaggeredUpdate);

            if (m_manageVisibility)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
