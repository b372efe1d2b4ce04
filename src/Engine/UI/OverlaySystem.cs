using System;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the overlay pages. The button prompts they show depend on the device the
    /// player last used; marking them dirty has them redrawn once, at the end of the frame.
    /// </summary>
    public class OverlaySystem : MonoBehaviour
    {
        private static OverlaySystem s_instance = null;

        private bool m_promptDirty;

        /// <summary>
        /// Raised when the prompts are redrawn; the pages showing prompts listen to it.
        /// </summary>
        public event Action OnPromptsRefreshed;

        public static OverlaySystem Instance()
        {
            return s_instance;
        }

        public void SetPromptDirty()
        {
            m_promptDirty = true;
        }

        void Awake()
        {
            s_instance = this;
        }

        void LateUpdate()
        {
            if (!m_promptDirty)
            {
                return;
            }
            m_promptDirty = false;
            Action handler = OnPromptsRefreshed;
            if (handler != null)
            {
                handler();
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
