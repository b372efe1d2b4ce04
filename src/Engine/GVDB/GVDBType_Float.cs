using System;

namespace Engine.GVDB
{
    /// <summary>
    /// A float setting that designers tune; it reads as a float.
    /// </summary>
    [Serializable]
    public struct GVDBType_Float
    {
        [UnityEngine.SerializeField]
        private float m_value;

        public GVDBType_Float(float value)
        {
            m_value = value;
        }

        public static implicit operator float(GVDBType_Float value)
        {
            return value.m_value;
        }
    }
}
