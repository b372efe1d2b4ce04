using System.Collections.Generic;
using Engine;
using Engine.Audio;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The sounds of the menus, each named by its description's event name. Each is one sound
    /// event, made the first time it is asked for and the same one after, so what plays it and what
    /// stops it share it.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "UI Audio Events")]
    public class UiAudioEventCache : ScriptableObject
    {
        [SerializeField]
        private SoundEventDescription[] m_events = new SoundEventDescription[0];

        /// <summary>
        /// The names of the global sound parameters the menus set.
        /// </summary>
        [SerializeField]
        private string[] m_parameters = new string[0];

        private readonly Dictionary<int, SoundEvent> m_soundEvents = new Dictionary<int, SoundEvent>();
        private readonly Dictionary<string, SoundParameter> m_soundParameters = new Dictionary<string, SoundParameter>();

        /// <summary>
        /// The event whose name hashes (HashUtils.HashString) to the value, or null when none does.
        /// </summary>
        public SoundEvent GetSoundEvent(int nameHash)
        {
            SoundEvent soundEvent;
            if (!m_soundEvents.TryGetValue(nameHash, out soundEvent))
            {
                for (int i = 0; i < m_events.Length && soundEvent == null; ++i)
                {
                    if (HashUtils.HashString(m_events[i].EventName) == nameHash)
                    {
                        soundEvent = new SoundEvent(m_events[i]);
                        m_soundEvents[nameHash] = soundEvent;
                    }
                }
            }
            return soundEvent;
        }

        /// <summary>
        /// The global parameter of that name (one for the name, made the first time), or null when
        /// the cache names no such parameter.
        /// </summary>
        public SoundParameter GetSoundParameter(string name)
        {
            SoundParameter parameter;
            if (!m_soundParameters.TryGetValue(name, out parameter) && System.Array.IndexOf(m_parameters, name) >= 0)
            {
                parameter = new SoundParameter();
                m_soundParameters[name] = parameter;
            }
            return parameter;
        }
    }
}
