/*
 * Per-level settings that extend LevelPropertiesBase, all exposed read-only.
 */
using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game's properties of a level: what kind of level it is, where it is offered, and the
    /// images shown while it loads.
    /// </summary>
    public class LevelProperties : LevelPropertiesBase
    {
        /// <summary>
        /// Starts as Debug, so a new level counts as a debug level until this is set.
        /// </summary>
        [SerializeField, Tooltip("Whether this level is a race track, a battle arena or a debug level")]
        private ELevelType m_levelType = ELevelType.Debug;

        /// <summary>
        /// The two availability flags are independent: a level can be in the released game and
        /// still not be pickable in the menus.
        /// </summary>
        [SerializeField, Tooltip("Whether the level is part of the released game")]
        private bool m_availableInMaster = true;

        [SerializeField, Tooltip("Whether the level can be picked in the menus")]
        private bool m_availableInUi = true;

        /// <summary>
        /// Both image paths start as new AssetPath values, not null, and the bomb delivery image
        /// has its own path.
        /// </summary>
        [SerializeField, Tooltip("The image shown while the level loads")]
        private AssetPath m_loadingImagePath = new AssetPath();

        [SerializeField, Tooltip("The image shown while the level loads for bomb delivery")]
        private AssetPath m_loadingBombImagePath = new AssetPath();

        /// <summary>
        /// The level's own elimination camera values, created inline.
        /// </summary>
        [SerializeField]
        private LevelCameraProperties m_cameraProperties = new LevelCameraProperties();

        public ELevelType LevelType { get { return m_levelType; } }
        public bool AvailableInMaster { get { return m_availableInMaster; } }
        public bool AvailableInUi { get { return m_availableInUi; } }
        public AssetPath LoadingImagePath { get { return m_loadingImagePath; } }
        public AssetPath LoadingBombImagePath { get { return m_loadingBombImagePath; } }
        public LevelCameraProperties CameraProperties { get { return m_cameraProperties; } }
    }
}
