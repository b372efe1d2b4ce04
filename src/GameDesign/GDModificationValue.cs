using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A modification and the value it takes, as a state lists it.
    /// </summary>
    [Serializable]
    public class GDModificationValue
    {
        [SerializeField]
        private GDModification m_modification;

        [SerializeField]
        private float m_value;

        public GDModification Modification { get { return m_modification; } }
        public float Value { get { return m_value; } }
    }
}
