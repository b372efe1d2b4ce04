/*
 * Works out what the local player is doing and turns that state into a localised status line.
 * GetState first asks whether a game is running. If one is, the lobby type of the level loading
 * context picks the state, and local lobbies are split into solo or multiplayer by the local
 * persona count. Outside a game, it checks whether the local play sign-in page is active or in the
 * menu history. GetLocalisedStateString maps each state to a translation key.
 */
namespace Systems
{
	public class RichPresence
	{
		/// <summary>
		/// GetState never returns Idle; only GetLocalisedStateString handles it.
		/// </summary>
		public enum EState
		{
			Idle,
			InMenus,
			InGame,
			InTutorial,
			InQuickEvent,
			InRankedEvent,
			InSpecialEvent,
			InSoloSkirmish,
			InMultiplayerSkirmish,
			Undefined
		}

		public static RichPresence.EState GetState()
		{
			// Read once, before branching, so both the in-game and menu paths share it: a count of
			// 2 gives InMultiplayerSkirmish, while 1 or 0 gives InSoloSkirmish.
			int localPersonaCount = Player.PersonaManager.Instance().LocalPersonaCount;
			if (Engine.GameStateManager.Instance().GetCurrentGameState().InGame())
			{
				if (LevelLoadingContext.Instance().LobbyType == Gameplay.ELobbyType.Event)
				{
					return RichPresence.EState.InSpecialEvent;
				}
				if (LevelLoadingContext.Instance().LobbyType == Gameplay.ELobbyType.Quick)
				{
					return RichPresence.EState.InQuickEvent;
				}
				if (LevelLoadingContext.Instance().LobbyType == Gameplay.ELobbyType.Ranked)
				{
					return RichPresence.EState.InRankedEvent;
				}
				if (LevelLoadingContext.Instance().LobbyType == Gameplay.ELobbyType.Local)
				{
					if (localPersonaCount > 1)
					{
						return RichPresence.EState.InMultiplayerSkirmish;
					}
					return RichPresence.EState.InSoloSkirmish;
				}
				else
				{
					if (LevelLoadingContext.Instance().LobbyType == Gameplay.ELobbyType.Tutorial)
					{
						return RichPresence.EState.InTutorial;
					}
					// Any lobby type not matched above falls through to the generic InGame state.
					return RichPresence.EState.InGame;
				}
			}
			else
			{
				// Without a menu system the state cannot be judged, so Undefined is returned
				// rather than InMenus.
				if (Engine.UI.MenuSystem.Instance() == null)
				{
					return RichPresence.EState.Undefined;
				}
				// A page still in the history counts too, so menus opened after sign-in keep
				// reporting a skirmish.
				if (Engine.UI.MenuSystem.Instance().GetPageIsActiveOrInHistory(UI.MP_Local_Play_Sign_In.c_pageId))
				{
					if (localPersonaCount > 1)
					{
						return RichPresence.EState.InMultiplayerSkirmish;
					}
					return RichPresence.EState.InSoloSkirmish;
				}
				else
				{
					return RichPresence.EState.InMenus;
				}
			}
		}

		public static string GetLocalisedStateString(RichPresence.EState state)
		{
			string result = string.Empty;
			switch (state)
			{
			case RichPresence.EState.Idle:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_idle");
				break;
			case RichPresence.EState.InMenus:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_in_menus");
				break;
			case RichPresence.EState.InTutorial:
				result = Engine.Localisation.GetTranslation("lng_racemode_tutorial_race");
				break;
			case RichPresence.EState.InQuickEvent:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_quick_play");
				break;
			case RichPresence.EState.InRankedEvent:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_ranked_play");
				break;
			case RichPresence.EState.InSpecialEvent:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_special_event");
				break;
			case RichPresence.EState.InSoloSkirmish:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_local_play_solo");
				break;
			case RichPresence.EState.InMultiplayerSkirmish:
				result = Engine.Localisation.GetTranslation("lng_rich_presence_local_play");
				break;
			// InGame and Undefined have no key, so their enum names, such as "InGame", are
			// returned untranslated.
			default:
				result = state.ToString();
				break;
			}
			return result;
		}
	}
}
