/*
 * A game asset loaded on demand whose one setting is the lap count, read-only through LapCount.
 */
using Engine;
using UnityEngine;

namespace Gameplay
{
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Lap Tool Properties")]
    public class LapToolProperties : ScriptableObject
    {
        [SerializeField, Tooltip("The number of laps each lap tool run times")]
        private int m_lapCount = 3;

        public int LapCount { get { return m_lapCount; } }
    }
}
