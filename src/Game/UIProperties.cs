using Engine;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Settings of the game's user interface: the colour of each local player slot.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "UI Properties")]
    public class UIProperties : ScriptableObject
    {
        [SerializeField]
        private ColorArray m_localColors = CreateLocalColors();

        /// <summary>
        /// The colour of each local player, by lobby slot.
        /// </summary>
        public ColorArray LocalColors { get { return m_localColors; } }

        /// <summary>
        /// Red, blue, green and yellow for the four local slots.
        /// </summary>
        private static ColorArray CreateLocalColors()
        {
            ColorArray colors = new ColorArray(4);
            colors[0] = Color.red;
            colors[1] = Color.blue;
            colors[2] = new Color(0f, 1f, 0f);
            colors[3] = new Color(1f, 0.92f, 0.016f);
            return colors;
        }
    }
}
