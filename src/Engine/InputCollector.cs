using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The input devices of one persona and the effects played on them. A persona has two lists:
    /// the devices it uses in single-player, and those it uses in local multiplayer; the input
    /// module's input type says which is current. The collector tracks the device last used.
    /// </summary>
    public class InputCollector
    {
        private readonly List<InputProvider> m_inputProviders = new List<InputProvider>();
        private readonly List<InputProvider> m_localInputProviders = new List<InputProvider>();
        private readonly List<InputEffectPlayer> m_effectPlayers = new List<InputEffectPlayer>();
        private readonly Dictionary<Type, bool> m_effectTypeActive = new Dictionary<Type, bool>();
        private InputProvider m_lastValidInput;
        private int m_mappingId;
        private GameplayGamePad m_gameplayGamePad;
        private UiGamePad m_uiGamePad;

        /// <summary>
        /// The driving controls, read from this collector's current devices.
        /// </summary>
        public GameplayGamePad GameplayGamePad
        {
            get
            {
                if (m_gameplayGamePad == null)
                {
                    m_gameplayGamePad = new GameplayGamePad(this);
                }
                return m_gameplayGamePad;
            }
        }

        /// <summary>
        /// The menu buttons, read from this collector's current devices.
        /// </summary>
        public UiGamePad UiGamePad
        {
            get
            {
                if (m_uiGamePad == null)
                {
                    m_uiGamePad = new UiGamePad(this);
                }
                return m_uiGamePad;
            }
        }

        /// <summary>
        /// The device last used, or null.
        /// </summary>
        public InputProvider LastValidInput { get { return m_lastValidInput; } }

        /// <summary>
        /// The pad button layout in use.
        /// </summary>
        public int MappingId { get { return m_mappingId; } }

        /// <summary>
        /// Called each frame: with focus, a current device used this frame becomes the last valid
        /// input (the last in the list wins); without focus input is ignored.
        /// </summary>
        public void Update(bool hasFocus)
        {
            if (!hasFocus)
            {
                return;
            }
            List<InputProvider> providers = GetCurrentProviders();
            for (int i = 0; i < providers.Count; ++i)
            {
                if (providers[i] != null && providers[i].ActivatedThisFrame())
                {
                    m_lastValidInput = providers[i];
                }
            }
        }

        /// <summary>
        /// The local multiplayer list when the input module is in multiplayer, else the
        /// single-player list.
        /// </summary>
        public List<InputProvider> GetCurrentProviders()
        {
            GameInputModule module = GameInputModule.Instance();
            if (module != null && module.InputType == GameInputModule.eInputType.Multiplayer)
            {
                return m_localInputProviders;
            }
            return m_inputProviders;
        }

        public List<InputProvider> GetInputProviders()
        {
            return m_inputProviders;
        }

        public List<InputProvider> GetLocalInputProviders()
        {
            return m_localInputProviders;
        }

        /// <summary>
        /// Adds the device to the single-player list (once); with setAsLastValid it also becomes the
        /// last valid input.
        /// </summary>
        public void AddInputProvider(InputProvider provider, bool setAsLastValid)
        {
            Add(m_inputProviders, provider, setAsLastValid);
        }

        /// <summary>
        /// Adds the device to the local multiplayer list (once); with setAsLastValid it also becomes
        /// the last valid input.
        /// </summary>
        public void AddLocalInputProvider(InputProvider provider, bool setAsLastValid)
        {
            Add(m_localInputProviders, provider, setAsLastValid);
        }

        public void RemoveInputProvider(InputProvider provider)
        {
            Remove(m_inputProviders, provider);
        }

        public void RemoveLocalInputProvider(InputProvider provider)
        {
            Remove(m_localInputProviders, provider);
        }

        public bool HasInputProvider(InputProvider provider)
        {
            return m_inputProviders.Contains(provider);
        }

        public bool HasLocalInputProvider(InputProvider provider)
        {
            return m_localInputProviders.Contains(provider);
        }

        /// <summary>
        /// The first device of that type in the single-player list, then the multiplayer one; null
        /// when there is none.
        /// </summary>
        public InputProvider GetFirstInputProviderOfType(GameInputModule.eDeviceType type)
        {
            InputProvider found = FindOfType(m_inputProviders, type);
            return found != null ? found : FindOfType(m_localInputProviders, type);
        }

        public void ClearLastValidInput()
        {
            m_lastValidInput = null;
        }

        public void SetLastValidInput(InputProvider provider)
        {
            m_lastValidInput = provider;
        }

        public void SetMappingId(int mappingId)
        {
            m_mappingId = mappingId;
        }

        /// <summary>
        /// Adds the player (once); it takes the active state set for its type.
        /// </summary>
        public void AddEffectPlayer(InputEffectPlayer player)
        {
            if (player == null || m_effectPlayers.Contains(player))
            {
                return;
            }
            m_effectPlayers.Add(player);
            bool active;
            m_effectTypeActive.TryGetValue(player.GetType(), out active);
            player.SetActive(active);
        }

        /// <summary>
        /// Removes the player, which stops what it plays.
        /// </summary>
        public void RemoveEffectPlayer(InputEffectPlayer player)
        {
            if (m_effectPlayers.Remove(player))
            {
                player.StopAll();
            }
        }

        /// <summary>
        /// Makes the players of that type active or not, now and when added later.
        /// </summary>
        public void SetEffectPlayerActive(Type playerType, bool active)
        {
            m_effectTypeActive[playerType] = active;
            for (int i = 0; i < m_effectPlayers.Count; ++i)
            {
                if (m_effectPlayers[i].GetType() == playerType)
                {
                    m_effectPlayers[i].SetActive(active);
                }
            }
        }

        public void StopAllEffects()
        {
            for (int i = 0; i < m_effectPlayers.Count; ++i)
            {
                m_effectPlayers[i].StopAll();
            }
        }

        private void Add(List<InputProvider> list, InputProvider provider, bool setAsLastValid)
        {
            if (!list.Contains(provider))
            {
                list.Add(provider);
            }
            if (setAsLastValid)
            {
                m_lastValidInput = provider;
            }
        }

        /// <summary>
        /// A removed device that was the last valid input is no longer it.
        /// </summary>
        private void Remove(List<InputProvider> list, InputProvider provider)
        {
            list.Remove(provider);
            if (m_lastValidInput == provider && !m_inputProviders.Contains(provider) && !m_localInputProviders.Contains(provider))
            {
                m_lastValidInput = null;
            }
        }

        private static InputProvider FindOfType(List<InputProvider> list, GameInputModule.eDeviceType type)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].GetDeviceType() == type)
                {
                    return list[i];
                }
            }
            return null;
        }
    }
}
