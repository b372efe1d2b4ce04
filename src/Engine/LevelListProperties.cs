using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The levels of the game, in the order they are listed, each by its properties.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Level List", LoadAtStartup = true)]
    public class LevelListProperties : ScriptableObject
    {
        [SerializeField]
        private List<LevelPropertiesBase> m_levels = new List<LevelPropertiesBase>();

        public List<LevelPropertiesBase> Levels { get { return m_levels; } }
    }
}
