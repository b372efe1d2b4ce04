using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A material with the variant drawn instead for colour-blind players.
    /// </summary>
    [Serializable]
    public class GDColourBlindMaterial
    {
        [SerializeField]
        private Material m_material;
        [SerializeField]
        private Material m_colourBlindMaterial;
    }
}
