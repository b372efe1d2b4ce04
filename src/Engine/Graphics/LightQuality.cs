using System;
using UnityEngine;

namespace Engine.Graphics
{
    /// <summary>
    /// The switch between an effect and its Light: the light shines while the effect has it enabled
    /// and the light is not shut down.
    /// </summary>
    [Serializable]
    public struct LightQuality
    {
        private Light m_light;
        private bool m_lightEnabled;

        public bool LightEnabled
        {
            get { return m_lightEnabled; }
            set
            {
                m_lightEnabled = value;
                if (m_light != null)
                {
                    m_light.enabled = value;
                }
            }
        }

        /// <summary>
        /// Takes the light, switched off until the effect enables it.
        /// </summary>
        public void Initialise(Light light)
        {
            m_light = light;
            LightEnabled = false;
        }

        /// <summary>
        /// Turns the light off and lets go of it.
        /// </summary>
        public void Shutdown()
        {
            LightEnabled = false;
            m_light = null;
        }
    }
}
