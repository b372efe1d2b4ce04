using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// One parameter of an animator controller, by name, with the value to give it.
    /// </summary>
    [Serializable]
    public class GDAnimationParameter
    {
        public enum EType
        {
            Bool,
            Trigger,
            Float,
            Int
        }

        [SerializeField]
        private string m_name = string.Empty;
        [SerializeField]
        private EType m_type;
        [SerializeField]
        private bool m_boolValue;
        [SerializeField]
        private float m_floatValue;
        [SerializeField]
        private int m_intValue;

        public GDAnimationParameter()
        {
        }

        public GDAnimationParameter(bool value)
        {
            m_type = EType.Bool;
            m_boolValue = value;
        }

        /// <summary>
        /// Gives the animator's parameter of this name the value, as its type says.
        /// </summary>
        public void Set(Animator animator)
        {
            int id = Animator.StringToHash(m_name);
            switch (m_type)
            {
                case EType.Bool: animator.SetBool(id, m_boolValue); break;
                case EType.Trigger: animator.SetTrigger(id); break;
                case EType.Float: animator.SetFloat(id, m_floatValue); break;
                case EType.Int: animator.SetInteger(id, m_intValue); break;
            }
        }
    }
}
