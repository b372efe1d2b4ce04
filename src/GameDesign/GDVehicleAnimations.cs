/*
 * Holds lists of names for a vehicle's idle, start line, podium, victory and defeat presentation,
 * each serialized and exposed read-only.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    [Engine.GameAsset(8, Category = "GameDesignVehicleAnimations", PrefixWithType = true, RemovePrefix = "GDVehicleAnimations")]
    public class GDVehicleAnimations : GDElement
    {
        /// <summary>
        /// Each list starts as an empty StringArray, so an asset that was never filled in returns
        /// empty lists rather than null.
        /// </summary>
        [SerializeField] private StringArray m_idleFX = new StringArray(0);
        public StringArray IdleFX { get { return m_idleFX; } }

        [SerializeField] private StringArray m_startLineFX = new StringArray(0);
        public StringArray StartLineFX { get { return m_startLineFX; } }

        [SerializeField] private StringArray m_podiumAnim = new StringArray(0);
        public StringArray PodiumAnim { get { return m_podiumAnim; } }

        [SerializeField] private StringArray m_podiumBattleAnim = new StringArray(0);
        public StringArray PodiumBattleAnim { get { return m_podiumBattleAnim; } }

        [SerializeField] private StringArray m_victoryFX = new StringArray(0);
        public StringArray VictoryFX { get { return m_victoryFX; } }

        [SerializeField] private StringArray m_defeatFX = new StringArray(0);
        public StringArray DefeatFX { get { return m_defeatFX; } }
    }
}
