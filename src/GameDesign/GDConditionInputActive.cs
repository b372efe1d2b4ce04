using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A player's input: true while its key is held, for an object controlled on this machine.
    /// </summary>
    public class GDConditionInputActive : GDCondition
    {
        [SerializeField]
        private KeyCode m_key = KeyCode.None;

        public KeyCode Key { get { return m_key; } }

        public override bool IsFulfilledInternal(ref GDContext context)
        {
            return context.Self != null && context.Self.IsLocallyControlled && Input.GetKey(m_key);
        }
    }
}
