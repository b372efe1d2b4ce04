using System.Collections.Generic;
using Engine;
using Engine.UI;
using Gameplay;
using Player;

namespace UI
{
    /// <summary>
    /// A lobby page with the match settings: level, lap count, time limit and frag limit, one
    /// toggle each. The host's choices become the match setup (LevelLoadingContext); the page of
    /// a derived class names the kind of level, whether teams play and whether AI fills the match.
    /// </summary>
    public abstract class MP_AbstractGameSettings : MenuPage
    {
        [ShowInUiEditor]
        public UiToggle m_levelToggle;

        [ShowInUiEditor]
        public UiToggle m_lapCountToggle;

        [ShowInUiEditor]
        public UiToggle m_timeLimitToggle;

        [ShowInUiEditor]
        public UiToggle m_fragLimitToggle;

        /// <summary>
        /// What the lobby waits for over the network.
        /// </summary>
        [ShowInUiEditor]
        public UiText m_networkMessage;

        /// <summary>
        /// The time limits (seconds) and frag limits offered, one per toggle option.
        /// </summary>
        public List<int> m_timeLimitValues = new List<int>();
        public List<int> m_fragLimitValues = new List<int>();

        /// <summary>
        /// The levels offered, one per option of the level toggle.
        /// </summary>
        protected List<UiToggleDataString> m_levelNames = new List<UiToggleDataString>();

        /// <summary>
        /// Offers the levels of the page's kind that the menus show, and the limits.
        /// </summary>
        protected virtual void Awake()
        {
            LevelManager levelManager = LevelManager.Instance();
            List<string> levelKeys = new List<string>();
            for (int i = 0; i < levelManager.GetLevelCount(); ++i)
            {
                LevelProperties level = levelManager.GetLevelPropertiesAt(i) as LevelProperties;
                if (level != null && level.LevelType == GetActiveLevelType() && level.AvailableInMaster && level.AvailableInUi)
                {
                    m_levelNames.Add(new UiToggleDataString(level.name));
                    levelKeys.Add("lng_" + level.name);
                }
            }
            if (m_levelToggle != null)
            {
                m_levelToggle.SetOptions("lng_level", levelKeys);
            }
            if (m_timeLimitToggle != null)
            {
                m_timeLimitToggle.SetOptions("lng_time_limit", m_timeLimitValues.ConvertAll(value => value.ToString()));
            }
            if (m_fragLimitToggle != null)
            {
                m_fragLimitToggle.SetOptions("lng_frag_limit", m_fragLimitValues.ConvertAll(value => value.ToString()));
            }
        }

        /// <summary>
        /// The host changed a setting: the toggles become the match setup.
        /// </summary>
        [UiActionable]
        public void OnSettingChanged()
        {
            if (!LevelLoadingContext.IsHost)
            {
                return;
            }
            LevelLoadingContext llContext = LevelLoadingContext.Instance();
            if (m_levelToggle != null && m_levelToggle.CurrentIndex < m_levelNames.Count)
            {
                llContext.LevelName = m_levelNames[m_levelToggle.CurrentIndex].m_value;
            }
            if (m_lapCountToggle != null)
            {
                llContext.LapLimit = m_lapCountToggle.CurrentIndex;
            }
            if (m_timeLimitToggle != null && m_timeLimitToggle.CurrentIndex < m_timeLimitValues.Count)
            {
                llContext.TimeLimit = m_timeLimitValues[m_timeLimitToggle.CurrentIndex];
            }
            if (m_fragLimitToggle != null && m_fragLimitToggle.CurrentIndex < m_fragLimitValues.Count)
            {
                llContext.PointsLimit = m_fragLimitValues[m_fragLimitToggle.CurrentIndex];
            }
            llContext.TeamsEnabled = GetTeamsEnabled();
            llContext.HasAi = HasAi();
        }

        /// <summary>
        /// A player of a network game who does not host it is told that the host sets the match
        /// up; the message is hidden otherwise.
        /// </summary>
        protected void UpdateNetworkMessage()
        {
            if (m_networkMessage == null)
            {
                return;
            }
            bool waitingForHost = LevelLoadingContext.IsNetworkActive && !LevelLoadingContext.IsHost;
            m_networkMessage._SetActive(waitingForHost);
            if (waitingForHost && m_networkMessage.rawText != "lng_waiting_for_host")
            {
                m_networkMessage.text = "lng_waiting_for_host";
            }
        }

        /// <summary>
        /// Once the game lobby has gone (the host left, or the connection was lost), the page goes
        /// back.
        /// </summary>
        protected void CheckForDisconnect()
        {
            if (m_state == EState.eState_On && !PersonaManager.Instance().GameLobby.IsActive)
            {
                MenuSystem.Instance().Back();
            }
        }

        protected abstract ELevelType GetActiveLevelType();

        protected abstract bool GetTeamsEnabled();

        public abstract bool HasAi();
    }
}
