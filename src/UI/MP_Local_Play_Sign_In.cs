using System.Collections.Generic;
using Engine;
using Engine.UI;
using Gameplay;
using Player;
using PlatformID = Player.PlatformID;

namespace UI
{
    /// <summary>
    /// The local play sign-in page, where the players of a local game join with their pads. It
    /// shows the members of the game lobby, which it opens afresh for this machine: a device not
    /// yet in the game joins with A as a guest, and the guest's B takes it out again. The lead
    /// chooses the level and whether each player picks a car freely or all drive the same, and
    /// launches the local game with A; its B goes back, the lobby closed.
    /// </summary>
    public class MP_Local_Play_Sign_In : MenuPage
    {
        public static readonly int c_pageId = HashUtils.HashString("MP_Local_Play_Sign_In");
        public override int GetPageId()
        {
            return c_pageId;
        }

        [ShowInUiEditor]
        public TableOfPlayers m_players;

        [ShowInUiEditor]
        public UiToggle m_levelToggle;

        /// <summary>
        /// Each player picks a car freely (the first option) or all drive the same.
        /// </summary>
        [ShowInUiEditor]
        public UiToggle m_carSelectionToggle;

        private readonly List<LevelProperties> m_levels = new List<LevelProperties>();

        /// <summary>
        /// Offers the tracks and arenas that the menus show.
        /// </summary>
        void Awake()
        {
            LevelManager levelManager = LevelManager.Instance();
            List<string> levelKeys = new List<string>();
            for (int i = 0; i < levelManager.GetLevelCount(); ++i)
            {
                LevelProperties level = levelManager.GetLevelPropertiesAt(i) as LevelProperties;
                if (level != null && level.LevelType != ELevelType.Debug && level.AvailableInMaster && level.AvailableInUi)
                {
                    m_levels.Add(level);
                    levelKeys.Add("lng_" + level.name);
                }
            }
            m_levelToggle.SetOptions("lng_level", levelKeys);
            m_carSelectionToggle.SetOptions("lng_car_selection", new[] { "lng_car_selection_free", "lng_car_selection_same" });
        }

        /// <summary>
        /// The lobby is opened afresh with the lead and the guests already signed in (back from a
        /// game, without its AI players); the lead plays with the device it used last.
        /// </summary>
        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);
            List<Persona> guests = GetGuests();
            LevelLoadingContext context = LevelLoadingContext.Instance();
            context.LobbyType = ELobbyType.Local;
            context.StartSkirmishLobby();
            for (int i = 0; i < guests.Count; ++i)
            {
                PersonaManager.Instance().GameLobby.AddLobbyMember(guests[i], false);
            }
            GameInputModule.Instance().SetInputType(GameInputModule.eInputType.Multiplayer);
            Persona lead = PersonaManager.Instance().LocalLeadPersona;
            lead.AddInputProvider(lead.InputCollector.LastValidInput, GameInputModule.eInputType.Multiplayer);
        }

        /// <summary>
        /// After the lead's input, a guest's B takes it out, and A on a device of nobody in the game
        /// makes a guest, while the lobby has room for another player.
        /// </summary>
        public override void GameHandleInput(Persona persona)
        {
            base.GameHandleInput(persona);
            if (m_state != EState.eState_On)
            {
                return;
            }
            List<Persona> guests = GetGuests();
            for (int i = 0; i < guests.Count; ++i)
            {
                if (UiInput.WasPressed(guests[i], UiInput.EInputType.B))
                {
                    RemoveGuest(guests[i]);
                }
            }
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            InputProvider[] devices = GameInputModule.Instance().ConnectedInputProviders;
            for (int i = 0; i < devices.Length; ++i)
            {
                if (lobby.MemberCount < LevelLoadingContext.Instance().GetMaxPlayerCount() && UiInput.WasPressed(devices[i], UiInput.EInputType.A) && !IsPlaying(devices[i]))
                {
                    int lobbyIndex = lobby.GetNextAvailableLobbyIndex();
                    Persona guest = PersonaManager.Instance().NewLocalPersona(new PlatformID("Guest" + lobbyIndex), devices[i], lobbyIndex, true);
                    guest.GetDAO<DAOLobby>().LobbyIndex = (byte)lobbyIndex;
                    guest.TriggerPlatformLoad();
                    lobby.AddLobbyMember(guest, false);
                }
            }
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            List<Persona> members = new List<Persona>();
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                members.Add(lobby.GetMemberByArrayIndex(i));
            }
            m_players.SetPlayers(members);
        }

        /// <summary>
        /// The lead launches the local game on the level chosen, with its mode and limits.
        /// </summary>
        [UiActionable]
        public void OnLaunch()
        {
            LevelLoadingContext context = LevelLoadingContext.Instance();
            LevelProperties level = m_levels[m_levelToggle.CurrentIndex];
            context.LevelName = level.name;
            context.SetGameModeBasedOnLevelType(level.LevelType);
            context.SetPropertiesBasedOnLevelType(level.LevelType);
            context.CarSelection = m_carSelectionToggle.CurrentIndex == 0 ? ECarSelection.Free : ECarSelection.Same;
            context.LaunchLocalContext();
        }

        /// <summary>
        /// The guests leave and the lobby closes, then the page before is shown.
        /// </summary>
        [UiActionable]
        public void OnBack()
        {
            List<Persona> guests = GetGuests();
            for (int i = 0; i < guests.Count; ++i)
            {
                RemoveGuest(guests[i]);
            }
            LevelLoadingContext.Instance().StopSkirmishLobby();
            MenuSystem.Instance().Back();
        }

        private static List<Persona> GetGuests()
        {
            List<Persona> guests = new List<Persona>();
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                if (lobby.GetMemberByArrayIndex(i).IsGuest)
                {
                    guests.Add(lobby.GetMemberByArrayIndex(i));
                }
            }
            return guests;
        }

        private static void RemoveGuest(Persona guest)
        {
            PersonaManager.Instance().GameLobby.RemoveLobbyMember(guest);
            PersonaManager.Instance().RemoveLocalPersona(guest);
        }

        private static bool IsPlaying(InputProvider device)
        {
            PersonaManager personas = PersonaManager.Instance();
            for (int i = 0; i < personas.LocalPersonaCount; ++i)
            {
                if (personas.GetPersonaByIndex(i).HasInputProvider(device, GameInputModule.eInputType.Multiplayer))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
