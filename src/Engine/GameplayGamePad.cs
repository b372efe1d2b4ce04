using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The driving controls of one persona, read from the current devices of its input collector.
    /// </summary>
    public class GameplayGamePad : CommonGamePad
    {
        private readonly InputCollector m_collector;

        public GameplayGamePad(InputCollector collector)
        {
            m_collector = collector;
        }

        /// <summary>
        /// The axis over the persona's current devices: the one pushed furthest wins.
        /// </summary>
        public float GetAxisValue(CommonAxes axis)
        {
            float value = 0f;
            foreach (InputProvider provider in m_collector.GetCurrentProviders())
            {
                float providerValue = provider != null ? provider.GetAxisValue(axis) : 0f;
                if (Mathf.Abs(providerValue) > Mathf.Abs(value))
                {
                    value = providerValue;
                }
            }
            return Mathf.Clamp(value, -1f, 1f);
        }
    }
}
