/*
 * Turns a Light on and off through a LightQuality object: Play makes the GameObject active and
 * Stop makes it inactive, while IsPlaying reads the LightQuality's enabled flag.
 */
using Engine.Graphics;
using UnityEngine;

namespace GameDesign
{
    [RequireComponent(typeof(Light))]
    public class GDLightFX : GDFX, ILightQualityOwner
    {
        [SerializeField]
        protected LightQuality m_lightQuality;

        protected Light m_light;

        public override bool IsPlaying
        {
            get { return m_lightQuality.LightEnabled; }
        }
        public Light Light
        {
            get { return m_light; }
        }

        public LightQuality GetLightQuality()
        {
            return m_lightQuality;
        }

        public override void Play()
        {
            // Activated before base.Play so the base auto-stop check sees the object as active in
            // the hierarchy.
            gameObject.SetActive(true);
            base.Play();

            m_lightQuality.LightEnabled = true;
        }
        public override void Stop()
        {
            base.Stop();

            // The light is disabled before the object is hidden.
            m_lightQuality.LightEnabled = false;
            gameObject.SetActive(false);
        }

        public override void Emit(int count)
        {
            // Any count-based emit just plays the light; the count is ignored.
            Play();
        }
        public override void Emit(ParticleSystem.EmitParams parameters, int count)
        {
        }

        public override void Awake()
        {
            gameObject.layer = GDConstants.DefaultLayer;
            m_light = GetComponent<Light>();
            m_lightQuality.Initialise(m_light);
            // A light not set to play at Start stays hidden until the first Play.
            if (!PlayOnAwake)
            {
                gameObject.SetActive(false);
            }

            base.Awake();
        }
        public override void OnDestroy()
        {
            // LightQuality is shut down before the base unsubscribes the timer.
            m_lightQuality.Shutdown();

            base.OnDestroy();
        }

        public override void ResetFX()
        {
            Stop();
            base.ResetFX();
        }
    }

}
