/*
 * Stops a camera shake and a pad rumble on each selected object, each one only when its effect
 * asset is assigned. Either or both may be unset, and the selection is released in every case.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using Engine.Audio;

namespace GameDesign
{
    public class GDActionStopMotionEffect : GDAction
    {
        [SerializeField, Tooltip("The object to play the FX on")]
        protected GDObjectSelectorAny m_onObject;

        [SerializeField]
        protected CameraShakeEffect m_cameraShake;

        [SerializeField]
        protected PadRumbleEffect m_padRumble;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> targets = context.SelectObjects(m_onObject);

            // The two loops run one after the other, so all shakes are stopped before any rumble
            // is.
            if (m_cameraShake != null)
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    targets[i].StopCameraShake(m_cameraShake, ref context);
                }
            }

            if (m_padRumble != null)
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    targets[i].StopPadRumble(m_padRumble, ref context);
                }
            }

            //Always release what we select
            context.ReleaseSelectedObjects(targets);
        }
    }
}
