/*
 * Forwards Play and Stop to the owner object's post-process screen effect calls. It passes the
 * configured effect, its delay and speed, and the owner's context, held in a local variable passed
 * by ref. Without an owner nothing happens, and IsPlaying is always false.
 */
using UnityEngine;
using Game;

namespace GameDesign
{
    public class GDPostProcessScreenFX : GDFX
    {
        [SerializeField]
        protected PostProcessScreenEffect m_postProcessScreenEffect;
        [SerializeField]
        protected PostProcessScreenEffectProperties m_postProcessScreenEffectOptions = PostProcessScreenEffectProperties.Default;

        public override bool IsPlaying
        {
            get { return false; }
        }
        
        public override void Play()
        {
            base.Play();

            // The owner is set by OnLinkWithObject; until then Play does nothing beyond the base.
            if (m_ownerObject != null)
            {
                GDContext context = m_ownerObject.Context;
                m_ownerObject.PlayPostProcessScreenEffect(m_postProcessScreenEffect, m_postProcessScreenEffectOptions.Delay,
                    m_postProcessScreenEffectOptions.PlaySpeed, ref context);
            }
        }
        public override void Stop()
        {
            base.Stop();

            // Stop passes no delay or speed, only the effect and the context.
            if (m_ownerObject != null)
            {
                GDContext context = m_ownerObject.Context;
                m_ownerObject.StopPostProcessScreenEffect(m_postProcessScreenEffect, ref context);
            }
        }
    }
}
