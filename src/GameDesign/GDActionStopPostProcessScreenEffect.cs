/*
 * Stops the configured post-process screen effect on every selected object. When no effect is
 * assigned, the targets are still selected and then released without any call.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using Engine.Audio;

namespace GameDesign
{
    public class GDActionStopPostProcessScreenEffect : GDAction
    {
        [SerializeField, Tooltip("The object to play the FX on")]
        protected GDObjectSelectorAny m_onObject;

        [SerializeField]
        protected PostProcessScreenEffect m_postProcessScreenEffect;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> targets = context.SelectObjects(m_onObject);

            if (m_postProcessScreenEffect != null)
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    // Every target gets the same effect asset and the shared context by reference.
                    targets[i].StopPostProcessScreenEffect(m_postProcessScreenEffect, ref context);
                }
            }

            //Always release what we select
            context.ReleaseSelectedObjects(targets);
        }
    }
}
