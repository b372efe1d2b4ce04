/*
 * Fills the loading screen shown between menus and matches. On open it reads the shared
 * level-loading context and uses it to choose the to-game or to-frontend layout, the level and
 * mode texts, the ranked player tables and the event panel. It then picks a hint from the
 * LoadingProperties asset: the first open gives each hint set a History array of shown flags, and
 * ProcessHints filters the sets by lobby and mode, draws a random unshown hint and marks it.
 * Opening also requests a cloud save for the lead local persona. Initialise builds a
 * transition-off sound, and the static TriggerTransitionOffAudio plays it.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Audio;
using Engine.UI;
using Gameplay;
using Player;

namespace UI
{
    public class MP_Loading : MenuPage
    {
        [ShowInUiEditor]
        public UiText m_textLoadingState;

        [ShowInUiEditor]
        public GameObject m_loadToGame;

        [ShowInUiEditor]
        public GameObject m_loadToFrontend;

        [ShowInUiEditor]
        public UiText m_textLevelType;

        [ShowInUiEditor]
        public UiText m_textLevel;

        [ShowInUiEditor]
        public Image m_imageLevel;

        //Gamemode Text
        [ShowInUiEditor]
        public UiText m_textGameMode;

        [ShowInUiEditor]
        public GameObject m_textGameModeItem;

        [ShowInUiEditor]
        public UiText m_textGameModeText1;

        [ShowInUiEditor]
        public UiText m_textGameModeText2;

        [ShowInUiEditor]
        public UiText m_textGameModeText3;

        [ShowInUiEditor]
        public GameObject m_GameModeTextBackground1;

        [ShowInUiEditor]
        public GameObject m_GameModeTextBackground2;

        [ShowInUiEditor]
        public GameObject m_GameModeTextBackground3;

        //Hints
        [ShowInUiEditor]
        public UiText m_textHintTitleToGame;

        [ShowInUiEditor]
        public UiText m_textHintToGame;

        [ShowInUiEditor]
        public UiText m_textHintTitleFromGame;

        [ShowInUiEditor]
        public UiText m_textHintFromGame;

        [ShowInUiEditor]
        public GameObject m_eventPanel;

        //Event
        [ShowInUiEditor]
        public UiText m_textEventTitle;

        [ShowInUiEditor]
        public UiText m_textEventDescription;
        
        [ShowInUiEditor]
        public Sprite m_defaultBackground;
        
        [ShowInUiEditor]
        public TableOfPlayers m_tableTeamA;

        [ShowInUiEditor]
        public TableOfPlayers m_tableTeamB;

        [ShowInUiEditor]
        public TableOfPlayers m_tableElimination;

        [ShowInUiEditor]
        public TableOfPlayers m_tableRace;

        /// <summary>
        /// Set once the History arrays exist, so later opens reuse them and the shown-hint flags
        /// persist between loads.
        /// </summary>
        private bool m_historyPopulated;

        [ShowInUiEditor]
        public SimpleTableHelper m_simpleTableHelper;

        /// <summary>
        /// Created in Initialise only when a valid description is configured; it stays null
        /// otherwise, and TriggerTransitionOffAudio checks for that before playing.
        /// </summary>
        private SoundEvent m_transitionOffSoundEvent;
        public SoundEvent TransitionOffAudioEvent
        {
            get { return m_transitionOffSoundEvent; }
        }

        [ShowInUiEditor]
        public SoundEventDescription m_transitionOffAudio = new SoundEventDescription();

        /// <summary>
        /// Reused to format the level text key on each open; setting Length to 0 clears it before
        /// use.
        /// </summary>
        private StringBuilder m_stringBuilder = new StringBuilder(64);

        public static readonly int c_pageId = HashUtils.HashString("MP_Loading");
        public override int GetPageId()
        {
            return c_pageId;
        }

        public override void Initialise()
        {
            base.Initialise();

            if (null != m_transitionOffAudio && m_transitionOffAudio.IsValid())
            {
                m_transitionOffSoundEvent = UiAudio.CreateUISoundEvent(m_transitionOffAudio);
            }
        }

        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);

            // Voice-chat info is hidden for ranked lobbies and shown for every other lobby type.
            if (LevelLoadingContext.Instance().LobbyType == ELobbyType.Ranked)
            {
                m_showVoipInfo = false;
            }
            else
            {
                m_showVoipInfo = true;
            }

            LoadingProperties loadingProperties = GameAssetSystem.GetAsset<LoadingProperties>();

            // The two layout roots are mutually exclusive, and only the to-game path sets the
            // level background.
            if (LevelLoadingContext.Instance().LoadingToLevel)
            {
                if (!m_loadToGame.activeSelf)
                {
                    m_loadToGame.SetActive(true);
                }
                if (m_loadToFrontend.activeSelf)
                {
                    m_loadToFrontend.SetActive(false);
                }
                SetBackground();
            }
            else
            {
                if (m_loadToGame.activeSelf)
                {
                    m_loadToGame.SetActive(false);
                }
                if (!m_loadToFrontend.activeSelf)
                {
                    m_loadToFrontend.SetActive(true);
                }
            }

            if (m_textLevel != null)
            {
                // The level name becomes a localisation key through the lng_ prefix.
                m_stringBuilder.Length = 0;
                m_stringBuilder.AppendFormat("lng_{0}", LevelLoadingContext.Instance().LevelName);
                m_textLevel.text = m_stringBuilder.ToString();
            }

            if (m_textLevelType != null)
            {
                // The Race archetype labels the level as a track and Battle labels it as an arena;
                // any other archetype disables the label.
                if (LevelLoadingContext.Instance().GameArchetype == Gameplay.EGameArchetype.Race)
                {
                    m_textLevelType.enabled = true;
                    m_textLevelType.text = "lng_track";
                }
                else if (LevelLoadingContext.Instance().GameArchetype == Gameplay.EGameArchetype.Battle)
                {
                    m_textLevelType.enabled = true;
                    m_textLevelType.text = "lng_arena";
                }
                else
                {
                    m_textLevelType.enabled = false;
                }
            }

            GameModeProperties gameModeProperties = GameModeSpecificProperties.GetCurrentGameModeProperties();

            if (m_textGameMode != null && gameModeProperties != null)
            {
                m_textGameMode.text = gameModeProperties.LocalisationTag;
            }

            // The mode item shows only for non-event lobbies that have mode properties; event
            // lobbies use the event panel further down instead.
            bool isPanelActive = LevelLoadingContext.Instance().LobbyType != ELobbyType.Event && gameModeProperties != null;

            if (m_textGameModeItem != null && m_textGameModeItem.activeSelf != isPanelActive)
            {
                m_textGameModeItem.SetActive(isPanelActive);
            }

            // The three description lines are written only when every text and background
            // reference is set and mode properties exist; otherwise they keep their previous text.
            if (m_textGameModeText1 != null && m_textGameModeText2 != null && m_textGameModeText3 != null &&
                m_GameModeTextBackground1 != null && m_GameModeTextBackground2 != null && m_GameModeTextBackground3 != null && 
                gameModeProperties != null)
            {
                m_textGameModeText1.text = gameModeProperties.Description1Tag;
                m_textGameModeText2.text = gameModeProperties.Description2Tag;
                m_textGameModeText3.text = gameModeProperties.Description3Tag;
            }
            
            ELobbyType lobbyType = LevelLoadingContext.Instance().LobbyType;
            EGameMode gameMode = LevelLoadingContext.Instance().GameMode;

            // All four tables are hidden first so that at most one layout shows. Non-ranked
            // lobbies, and ranked modes not listed below, end with every table hidden.
            m_tableRace._SetActive(false);
            m_tableElimination._SetActive(false);
            m_tableTeamA._SetActive(false);
            m_tableTeamB._SetActive(false);

            if (lobbyType == ELobbyType.Ranked)
            {
                if (gameMode == EGameMode.Race)
                {
                    m_simpleTableHelper.PopulateSimpleSoloGame(m_tableRace);
                    m_tableRace._SetActive(true);
                }
                else if (gameMode == EGameMode.Elimination)
                {                    
                    m_simpleTableHelper.PopulateSimpleSoloGame(m_tableElimination);
                    m_tableElimination._SetActive(true);
                }
                else if (gameMode == EGameMode.BombDelivery || gameMode == EGameMode.Territory || gameMode == EGameMode.CaptureTheFlag || gameMode == EGameMode.TeamDeathmatch || gameMode == EGameMode.Bounty)
                {
                    // Team modes fill both team tables from a single helper call.
                    m_simpleTableHelper.PopulateSimpleTeamGame(m_tableTeamA, m_tableTeamB);
                    m_tableTeamA._SetActive(true);
                    m_tableTeamB._SetActive(true);
                }
            }

            //add the history to the hints
            if (!m_historyPopulated)
            {
                // Allocates one false flag per hint in each set. This must happen before
                // ProcessHints, which indexes History with the chosen hint index.
                for (int i = 0; i < loadingProperties.HintEArray.Length; i++)
                {
                    loadingProperties.HintEArray[i].History = new bool[loadingProperties.HintEArray[i].Hints.Length];
                }
                m_historyPopulated = true;
            }

            //populate the hints
            ProcessHints(loadingProperties);
            

            bool isEvent = LevelLoadingContext.Instance().LobbyType == ELobbyType.Event;
        
            if (isEvent)
            {
                // Title and description come from the progression configuration's current event.
                // Each is translated only when its key is non-null, so a null key leaves the
                // previous text.
                OnlineServices.Contracts.Event currentEvent = Gameplay.Progression.ProgressionSystem.Instance().ConfigurationData.CurrentEvent.CurrentEvent;
                if(m_textEventTitle != null && m_textEventDescription != null){
                    if (currentEvent.DescriptionLocString != null)
                    {
                        m_textEventDescription.text = Engine.Localisation.GetTranslation(currentEvent.DescriptionLocString);
                    }
                    if (currentEvent.TitleLocString != null)
                    {
                        m_textEventTitle.text = Engine.Localisation.GetTranslation(currentEvent.TitleLocString);
                    }
                }
            }
            
            
            // In an event lobby, the event panel replaces the three mode description lines and
            // their backgrounds; outside events it is the reverse.
            if( m_eventPanel != null  )
            {
                if( m_eventPanel.activeSelf != isEvent )
                {
                    m_eventPanel.SetActive(isEvent);
                }

                m_textGameModeText1._SetActive(!isEvent);
                m_textGameModeText2._SetActive(!isEvent);
                m_textGameModeText3._SetActive(!isEvent);
                
                if (m_GameModeTextBackground1.activeSelf == isEvent)
                {
                    m_GameModeTextBackground1.SetActive(!isEvent);
                }
                if (m_GameModeTextBackground2.activeSelf == isEvent)
                {
                    m_GameModeTextBackground2.SetActive(!isEvent);
                }
                if (m_GameModeTextBackground3.activeSelf == isEvent)
                {
                    m_GameModeTextBackground3.SetActive(!isEvent);
                }
            }


            // Force a cloud save when loading to save any locally updated player stats.
            // i.e. statistics which may have been updated for the local player in offline games.
            PersonaManager personaManager = PersonaManager.Instance();
            if (personaManager != null)
            {
                Persona persona = personaManager.LocalLeadPersona;
                if (persona != null)
                {
                    persona.TriggerCloudSave();
                }
            }
        }

        public override void Close(UiPage causativePage, bool force = false)
        {
            base.Close(causativePage, force);
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);

            if (m_textLoadingState != null)
            {
                // This one's not used
                m_textLoadingState.enabled = false;
            }
        }

      

        /// <summary>
        /// Static, so it can be called without a page reference: it finds the loading page by id
        /// through MenuSystem and plays its transition sound. A missing menu system, page or sound
        /// makes it do nothing.
        /// </summary>
        public static void TriggerTransitionOffAudio()
        {
            MenuSystem menuSystem = MenuSystem.Instance();
            MP_Loading loadingPage = null != menuSystem ? menuSystem.GetPageById(MP_Loading.c_pageId) as MP_Loading : null;
            Engine.Audio.SoundEvent transitionOffSoundEvent = null != loadingPage ? loadingPage.TransitionOffAudioEvent : null;
            if (null != transitionOffSoundEvent)
            {
                transitionOffSoundEvent.Play();
            }
        }

        /// <summary>
        /// Both hint titles are set even when no hint is chosen. Debug game mode and System lobbies
        /// skip hint selection, which leaves the hint texts unchanged.
        /// </summary>
        private void ProcessHints(LoadingProperties loadingProperties)
        {
            m_textHintTitleToGame.text = loadingProperties.HintTitle.ToString();
            m_textHintTitleFromGame.text = loadingProperties.HintTitle.ToString();

            if (LevelLoadingContext.Instance().GameMode != EGameMode.Debug && LevelLoadingContext.Instance().LobbyType != ELobbyType.System)
            {
                System.Collections.Generic.List<HintArray> filteredHintArray = new System.Collections.Generic.List<HintArray>();

                // A set qualifies in two steps. First it must match the load: Fe when returning to
                // the frontend, or, when loading a level, QuickPlay, RankedPlay, SpecialEvent or
                // Skirmish for Quick, Ranked, Event or Local lobbies. Then it must match the game
                // mode flag or be General. Example: a Ranked Race load keeps a set with RankedPlay
                // and Race, or RankedPlay and General, but drops a set with only QuickPlay.
                for (int i = 0, iCount = loadingProperties.HintEArray.Length; i < iCount; i++)
                {
                    bool match = false;
                    if (!LevelLoadingContext.Instance().LoadingToLevel)
                    {
                        if (loadingProperties.HintEArray[i].Fe)
                        {
                            match = true;
                        }
                    }
                    else
                    {
                        if (loadingProperties.HintEArray[i].QuickPlay && LevelLoadingContext.Instance().LobbyType == ELobbyType.Quick)
                        {
                            match = true;
                        }
                        else if (loadingProperties.HintEArray[i].RankedPlay && LevelLoadingContext.Instance().LobbyType == ELobbyType.Ranked)
                        {
                            match = true;
                        }
                        else if (loadingProperties.HintEArray[i].SpecialEvent && LevelLoadingContext.Instance().LobbyType == ELobbyType.Event)
                        {
                            match = true;
                        }
                        else if(loadingProperties.HintEArray[i].Skirmish && LevelLoadingContext.Instance().LobbyType == ELobbyType.Local)
                        {
                            match = true;
                        }
                    }
                    if (match)
                    {
                        if ((loadingProperties.HintEArray[i].Ctf) && (LevelLoadingContext.Instance().GameMode == EGameMode.CaptureTheFlag))
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                        else if ((loadingProperties.HintEArray[i].Bomb) && (LevelLoadingContext.Instance().GameMode == EGameMode.BombDelivery))
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                        else if ((loadingProperties.HintEArray[i].Territory) && (LevelLoadingContext.Instance().GameMode == EGameMode.Territory))
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                        else if ((loadingProperties.HintEArray[i].Race) && (LevelLoadingContext.Instance().GameMode == EGameMode.Race))
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                        else if ((loadingProperties.HintEArray[i].Elimination) && (LevelLoadingContext.Instance().GameMode == EGameMode.Elimination))
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                        else if ((loadingProperties.HintEArray[i].Deathmatch) && (LevelLoadingContext.Instance().GameMode == EGameMode.LocalDeathmatch))
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                        else if(loadingProperties.HintEArray[i].General)
                        {
                            filteredHintArray.Add(loadingProperties.HintEArray[i]);
                        }
                    }
                }

                //Exit if we do not have any hints!
                if (filteredHintArray.Count == 0)
                {
                    // With no matching set, the hint from the previous load stays on screen.
                    return;
                }

                //randomise the Hints 
                int setIndex = UnityEngine.Random.Range(0, filteredHintArray.Count);
                // Range with int arguments excludes the max, so both indices are valid. A set with
                // zero hints would make hintIndex point into an empty History array.
                int hintIndex = UnityEngine.Random.Range(0, filteredHintArray[setIndex].Hints.Length);

                // The loop redraws while the drawn hint is already marked shown. Once failCount
                // exceeds 10, meaning the first draw and 11 redraws all hit shown hints, every
                // filtered set's history is cleared. One last draw is then made, and reset ends
                // the loop.
                int failCount = 0;
                bool reset = false;

                //search the history for a fresh hint, if they have been exhausted clear the history for that array
                while (filteredHintArray[setIndex].History[hintIndex] && !reset)
                {
                    if (failCount > 10)
                    {
                        for (int i = 0, iCount = filteredHintArray.Count; i < iCount; i++)
                        {
                            ResetHistory(filteredHintArray[i].History);
                        }
                        reset = true; //all attempts exhausted dont try again!
                    }

                    setIndex = UnityEngine.Random.Range(0, filteredHintArray.Count);
                    hintIndex = UnityEngine.Random.Range(0, filteredHintArray[setIndex].Hints.Length);
                    failCount++;
                }

                // The chosen hint is marked so that later loads skip it until a reset, and both
                // layouts show the same hint.
                filteredHintArray[setIndex].History[hintIndex] = true;

                m_textHintToGame.text = filteredHintArray[setIndex].Hints[hintIndex].ToString();
                m_textHintFromGame.text = filteredHintArray[setIndex].Hints[hintIndex].ToString();
            }
        }

        /// <summary>
        /// Clears the flags in place, so the set keeps the same History array on the asset.
        /// </summary>
        private void ResetHistory(bool[] history)
        {
            for (int i = 0, iCount = history.Length; i < iCount; i++)
            {
                history[i] = false;
            }
        }

        /// <summary>
        /// The streamed level image is used only when its loader item exists and is in the On
        /// state; otherwise the default sprite is used.
        /// </summary>
        private void SetBackground()
        {
            UiStreamLoader.Item item = LevelLoadingContext.Instance().GetLevelImageItem();
            if (item != null && item.m_state == UiStreamLoader.Item.EState.On)
            {
                //use the image from the url
                m_imageLevel.sprite = item.m_image;
            }
            else
            {
                //use default image
                m_imageLevel.sprite = m_defaultBackground;
            }
        }
    }
}
