using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A number set by the designer, read as a float or rounded to an int.
    /// </summary>
    public class GDValue : GDElement
    {
        [SerializeField]
        private float m_value;

        public float GetValueFloat(ref GDContext context, out bool isValid)
        {
            isValid = true;
            return m_value;
        }

        public int GetValueInt(ref GDContext context, out bool isValid)
        {
            isValid = true;
            return Mathf.RoundToInt(m_value);
        }
    }
}
