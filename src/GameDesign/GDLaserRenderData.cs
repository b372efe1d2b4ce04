using System;
using UnityEngine;

namespace GameDesign
{
    [Serializable]
    public class GDLaserRenderData
    {
        [SerializeField] private float m_width = 0.5f;
        [SerializeField] private Material m_material = null;

        /// <summary>
        /// The drawn width of the beam's plane.
        /// </summary>
        public float Width { get { return m_width; } }
        public Material Material { get { return m_material; } }
    }
}
