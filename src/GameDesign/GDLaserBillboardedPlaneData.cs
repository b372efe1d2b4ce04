using System;
using UnityEngine;

namespace GameDesign
{
    [Serializable]
    public class GDLaserBillboardedPlaneData
    {
        /// <summary>
        /// The beam's texture repeats every this many units along it.
        /// </summary>
        [SerializeField] private float m_tileLength = 1.0f;

        public float TileLength { get { return m_tileLength; } }
    }
}
