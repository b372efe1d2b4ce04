// Stand-in for the Unity engine: Animator, a data holder (no state machine is evaluated).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Plays the states of an animator controller. There is no controller here: the parameters keep
    /// what is set, and each layer stays in the state last given to Play (hash 0, the entry state,
    /// until then).
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
        private readonly Dictionary<int, AnimatorStateInfo> m_layerStates = new Dictionary<int, AnimatorStateInfo>();

        /// <summary>The playback speed multiplier (1 by default).</summary>
        public float speed { get; set; } = 1f;

        /// <summary>Whether the animation runs on game time or on unscaled time.</summary>
        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>The controller whose states play; none unless set.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>
        /// The id of a name, as Unity gives it: the CRC-32 of its UTF-8 bytes (the same in every run).
        /// </summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }

        public void SetBool(int id, bool value)
        {
            m_bools[id] = value;
        }

        public bool GetBool(int id)
        {
            bool value;
            return m_bools.TryGetValue(id, out value) && value;
        }

        /// <summary>A trigger is a bool that stays set (no transition consumes it here).</summary>
        public void SetTrigger(int id)
        {
            m_bools[id] = true;
        }

        public void SetFloat(int id, float value)
        {
            m_floats[id] = value;
        }

        public float GetFloat(int id)
        {
            float value;
            return m_floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(int id, int value)
        {
            m_ints[id] = value;
        }

        /// <summary>
        /// Puts the layer in the state (by its full path hash); the normalised time is not kept, as
        /// nothing is animated.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_layerStates[layer] = new AnimatorStateInfo(stateNameHash);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return m_layerStates.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo(0);
        }
    }
}
