using System;
using UnityEngine;

namespace Engine.Audio
{
    /// <summary>
    /// Names a parameter of the sounds (an engine's rpm, a countdown); unset, it names none.
    /// </summary>
    [Serializable]
    public class SoundParameterId
    {
        [SerializeField]
        private string m_name = string.Empty;

        /// <summary>
        /// The hash of the name, which keys the parameter's value.
        /// </summary>
        public int NameHash
        {
            get { return HashUtils.HashString(m_name); }
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(m_name);
        }
    }
}
