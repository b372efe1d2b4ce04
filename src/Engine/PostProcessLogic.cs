using System;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The post-process effects a camera draws with: a scene camera holds one, and a player's
    /// camera takes a copy of the level's.
    /// </summary>
    [Serializable]
    public class PostProcessLogic
    {
        [SerializeField]
        private Graphics.PostProcessSetting[] m_postProcessSettings;

        public PostProcessLogic(Graphics.PostProcessSetting[] settings)
        {
            m_postProcessSettings = settings;
        }

        /// <summary>
        /// A logic with the template's settings, to be changed on its own.
        /// </summary>
        public PostProcessLogic(PostProcessLogic template)
        {
            m_postProcessSettings = template.m_postProcessSettings != null ? (Graphics.PostProcessSetting[])template.m_postProcessSettings.Clone() : null;
        }

        public Graphics.PostProcessSetting[] PostProcessSettings { get { return m_postProcessSettings; } }
    }
}
