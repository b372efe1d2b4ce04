using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The game module of the "controller disconnected" prompt: it shows while a pad a persona uses
    /// is unplugged, and goes once the pad is plugged in again.
    /// </summary>
    public class UiPadRemoval : MonoBehaviour
    {
        private static UiPadRemoval s_instance = null;

        private readonly List<Player.Persona> m_personas = new List<Player.Persona>();
        private readonly List<InputProvider> m_providers = new List<InputProvider>();

        public static UiPadRemoval Instance()
        {
            return s_instance;
        }

        public bool IsShowing { get { return m_providers.Count > 0; } }

        /// <summary>
        /// The unplugged pad the prompt shows for the persona, or null.
        /// </summary>
        public InputProvider GetDisconnectedProvider(Player.Persona persona)
        {
            int index = m_personas.IndexOf(persona);
            return index >= 0 ? m_providers[index] : null;
        }

        /// <summary>
        /// Shows the prompt for the persona's unplugged pad (once per persona).
        /// </summary>
        public void TriggerDisconnect(Player.Persona persona, InputProvider provider)
        {
            int index = m_personas.IndexOf(persona);
            if (index >= 0)
            {
                m_providers[index] = provider;
                return;
            }
            m_personas.Add(persona);
            m_providers.Add(provider);
        }

        void Awake()
        {
            s_instance = this;
        }

        /// <summary>
        /// A pad plugged in again takes its prompt away.
        /// </summary>
        void Update()
        {
            for (int i = m_providers.Count - 1; i >= 0; --i)
            {
                if (!m_providers[i].IsDisconnected())
                {
                    m_personas.RemoveAt(i);
                    m_providers.RemoveAt(i);
                }
            }
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
