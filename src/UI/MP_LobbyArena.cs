/*
 * Lobby settings page for arena levels, built on the shared game-settings page. It fixes the level
 * type to Arena, enables teams and AI, and runs a teams indicator from open to close. Each frame
 * it reads host status from the loading context. For non-hosts, the level, lap, time and frag
 * toggles are forced to the context's values and locked; a client that becomes host has them
 * unlocked once. It then updates the network message and checks for a disconnect.
 */
using Gameplay;
using Player;
using Engine;
using Engine.UI;
using UnityEngine;

namespace UI
{
    public class MP_LobbyArena : MP_AbstractGameSettings
    {
        //Game Mode
        [ShowInUiEditor]
        public TeamsIndicator m_teamsIndicator;

        /// <summary>
        /// Host status from the previous frame, compared with the new value so that the toggles are
        /// unlocked only on the change from non-host to host.
        /// </summary>
        protected bool m_isHost;

        public static readonly int c_pageId = HashUtils.HashString("MP_LobbyArena");
        public override int GetPageId()
        {
            return c_pageId;
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);
            
            // The indicator is initialised after the base open and shut down before the base
            // close.
            if (m_teamsIndicator != null)
            {
                m_teamsIndicator.Initialise();
            }
		}

        public override void Close(UiPage causativePage, bool force = false)
        {
            if (m_teamsIndicator != null)
            {
                m_teamsIndicator.Shutdown();
            }
            base.Close(causativePage, force);
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);

            if (m_teamsIndicator != null)
            {
                m_teamsIndicator.GameUpdate();
            }

            // Non-hosts re-sync every frame, so changes the host makes to the context appear here
            // in the next update.
            bool wasHost = m_isHost;
            m_isHost = LevelLoadingContext.IsHost;
            if (!m_isHost)
            {
                LevelLoadingContext llContext = LevelLoadingContext.Instance();

                if (m_levelToggle != null)
                {
                    int index = 0;
                    // Finds the level entry whose value equals the context's level name; if none
                    // matches, index 0 is used.
                    for (int i = 0; i < m_levelNames.Count; ++i)
                    {
                        if (m_levelNames[i].m_value == llContext.LevelName)
                        {
                            index = i;
                            break;
                        }
                    }

                    if (m_levelToggle.CurrentIndex != index)
                    {
                        m_levelToggle.CurrentIndex = index;
                    }
                    if (m_levelToggle.interactable)
                    {
                        m_levelToggle.interactable = false;
                    }
                }

                if (m_lapCountToggle != null)
                {
                    // The lap limit is assigned directly as the toggle index, rather than looked
                    // up in a value list like the time and frag limits.
                    m_lapCountToggle.CurrentIndex = llContext.LapLimit;
                    m_lapCountToggle.interactable = false;
                }
                if (m_timeLimitToggle != null)
                {
                    // Index of the matching time limit value, or 0 when the value is absent; the
                    // frag limit lookup below works the same way.
                    int index = 0;
                    for (int i = 0, iCount = m_timeLimitValues.Count; i < iCount; ++i)
                    {
                        if (m_timeLimitValues[i] == llContext.TimeLimit)
                        {
                            index = i;
                            break;
                        }
                    }

                    m_timeLimitToggle.CurrentIndex = index;
                    m_timeLimitToggle.interactable = false;
                }

                if (m_fragLimitToggle != null)
                {
                    int index = 0;
                    for (int i = 0, iCount = m_fragLimitValues.Count; i < iCount; ++i)
                    {
                        if (m_fragLimitValues[i] == llContext.PointsLimit)
                        {
                            index = i;
                            break;
                        }
                    }

                    m_fragLimitToggle.CurrentIndex = index;
                    m_fragLimitToggle.interactable = false;
                }
            }
            else if (!wasHost)
            {
                // The toggles are re-enabled only in the frame host status is gained; while host
                // status is kept, their interactable state is left alone.
                if (m_levelToggle != null)
                {
                    m_levelToggle.interactable = true;
                }
                if (m_lapCountToggle != null)
                {
                    m_lapCountToggle.interactable = true;
                }
                if (m_timeLimitToggle != null)
                {
                    m_timeLimitToggle.interactable = true;
                }
                if (m_fragLimitToggle != null)
                {
                    m_fragLimitToggle.interactable = true;
                }
            }

            UpdateNetworkMessage();
            CheckForDisconnect();
        }

        #region Privates

        /// <summary>
        /// The base settings page uses this to restrict level choices to arenas.
        /// </summary>
        protected override ELevelType GetActiveLevelType()
        {
            return ELevelType.Arena;
        }

        protected override bool GetTeamsEnabled()
        {
            return true;
        }

        public override bool HasAi()
        {
            return true;
        }

        #endregion // Privates
    }
}
