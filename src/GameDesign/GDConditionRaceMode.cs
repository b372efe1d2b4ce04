/*
 * Passes unless an enabled test finds that the current level's game mode, lobby type or archetype
 * differs from the configured value.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;

	public class GDConditionRaceMode : GDCondition
	{
		/// <summary>
		/// Each flag turns one test on; with all three off, the condition always passes.
		/// </summary>
		[SerializeField] bool m_testGameMode = true;
		[SerializeField] bool m_testLobbyType = false;
		[SerializeField] bool m_testArchetype = false;

		[SerializeField] Gameplay.EGameMode m_gameMode;
		[SerializeField] Gameplay.ELobbyType m_lobbyType = Gameplay.ELobbyType.Local;
		[SerializeField] Gameplay.EGameArchetype m_gameArcheType = Gameplay.EGameArchetype.Battle;
		
		
		public override bool IsFulfilledInternal(ref GDContext context)
		{
			LevelLoadingContext ctx = LevelLoadingContext.Instance();

			if(m_testGameMode && ctx.GameMode != m_gameMode)
			{
				return false;
			}

			if(m_testLobbyType && ctx.LobbyType != m_lobbyType)
			{
				return false;
			}

			if(m_testArchetype && ctx.GameArchetype != m_gameArcheType)
			{
				return false;
			}

			//othrwise we had a pass
			return true;
		}

	}
}
