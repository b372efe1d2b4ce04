using System;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A named state of a contraption's state machine, with the actions run as it is entered and
    /// left.
    /// </summary>
    [Serializable]
    public class GDStateMachineState
    {
        [SerializeField]
        private string m_name = string.Empty;

        [SerializeField]
        private GDActionArray m_onEnter = new GDActionArray(0);

        [SerializeField]
        private GDActionArray m_onExit = new GDActionArray(0);

        /// <summary>
        /// The hash of the name, as <see cref="HashUtils.HashString"/> gives it.
        /// </summary>
        public int NameHash { get { return HashUtils.HashString(m_name); } }

        public GDActionArray OnEnter { get { return m_onEnter; } }
        public GDActionArray OnExit { get { return m_onExit; } }
    }
}
