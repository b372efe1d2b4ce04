using UnityEngine;
using Engine;

namespace GameDesign
{
    public abstract class GDActionUiAudioBase : GDAction
    {

        [SerializeField, Tooltip("The list of UI Audio events to play, as per their names in the UI Audio Events asset.")]
        private StringArray m_audioEventList = new StringArray();
        protected int[] m_eventNameHashes;

        public override void OnEnable()
        {
            base.OnEnable();

            int numEvents = m_audioEventList.Length;

            m_eventNameHashes = new int[numEvents];

            for (int i = 0; i < numEvents; i++)
            {
                if (m_audioEventList[i] != null && m_audioEventList[i].Length > 0)
                {
                    m_eventNameHashes[i] = HashUtils.HashString(m_audioEventList[i]);
                }
                else
                {
#if UNITY_EDITOR
                    Debug.LogWarning("[GDActionUiAudioBase] Empty event name @ index " + i + " on " + name);
#endif
                }
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();

            m_eventNameHashes = null;
        }

    }
}
