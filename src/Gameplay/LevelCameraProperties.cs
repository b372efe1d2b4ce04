/*
 * Serialized camera values for a level; it holds only the elimination settings, created inline so
 * they are never null on a new object.
 */
using System;
using UnityEngine;

namespace Gameplay
{
    [Serializable]
    public class LevelCameraProperties
    {
        [SerializeField]
        private EliminationPlayingCameraPropertiesLevelSpecific m_eliminationPlaying = new EliminationPlayingCameraPropertiesLevelSpecific();

        public EliminationPlayingCameraPropertiesLevelSpecific EliminationPlaying { get { return m_eliminationPlaying; } }
    }
}
