/*
 * Fills in the local player's profile header when the page opens. It sets the XP wheel from level
 * and XP and gives the level indicator the platform ID. It shows elite-rank markers for the
 * current and highest division, and flags the player-info button if any new unlock is a player
 * title. Nothing is refreshed after opening; Close and GameUpdate only call the base versions.
 */
using System;
using Engine;
using Engine.UI;
using Gameplay.Progression;
using Player;
using UnityEngine;

namespace UI
{
	public class MP_Player_Profile : MenuPage
	{
		// Pages ===================
		public static readonly int c_pageId = HashUtils.HashString("MP_Player_Profile");
		public override int GetPageId()
		{
			return c_pageId;
		}

		[ShowInUiEditor]
		public UnityEngine.UI.Image m_XPPercentageWheel;
		[ShowInUiEditor] 
		public UnityEngine.UI.Image m_XPPercentageWheelHighlight;
		[ShowInUiEditor]
		public LevelIndicator m_levelIndicator;
		[ShowInUiEditor]
		public GameObject m_currentEliteRank;
		[ShowInUiEditor]
		public GameObject m_highestEliteRank;
		[ShowInUiEditor]
		public UiButton m_buttonPlayerInfo;

		// MenuPage Overrides ===================
		public override void Open(UiPage originatorPage)
		{
			base.Open(originatorPage);

			Persona persona = PersonaManager.Instance().GetLocalPersona();
			// With no local persona, every widget keeps whatever it showed before.
			if (persona != null)
			{
				DAOPlayerProgression progression = persona.GetDAO<DAOPlayerProgression>();
				DAOPlayerSeason season = persona.GetDAO<DAOPlayerSeason>();

				DAOPlayerStats playerStats = persona.GetDAO<DAOPlayerStats>();
				
				// The same ratio fills both wheel images so the highlight matches the wheel.
				float ratio = ProgressionSystem.Instance().CalculateLevelThresholdRatioFromXp(progression.Level, progression.XP);
				m_XPPercentageWheel.fillAmount = ratio;
				m_XPPercentageWheelHighlight.fillAmount = ratio;

				m_levelIndicator.SetPlatformId(persona.PlatformID);

				int divisionCount = GameAssetSystem.GetAsset<DivisionProperties>().Divisions.Length;

				// Elite means the last division index; with 5 divisions, only division 4 shows the
				// marker. activeSelf is checked so SetActive runs only on a change.
				if (season.Division==divisionCount-1)
				{
					if (m_currentEliteRank.activeSelf==false)
					{
						m_currentEliteRank.SetActive(true);
					}
				}
				else
				{
					if (m_currentEliteRank.activeSelf == true)
					{
						m_currentEliteRank.SetActive(false);
					}
				}

				// The same last-division rule applies to the highest division recorded in the
				// player's stats.
				if (playerStats.HighestDivision == divisionCount - 1)
				{
					if (m_highestEliteRank.activeSelf==false)
					{
						m_highestEliteRank.SetActive(true);
					}
				}
				else
				{
					if (m_highestEliteRank.activeSelf==true)
					{
						m_highestEliteRank.SetActive(false);
					}
				}

				//Update player info notification
				bool newTitleUnlocked = false;
				DAOPlayerUnlocks daoPlayerUnlocks = persona.GetDAO<DAOPlayerUnlocks>();
				ProgressionSystem progressionSystem = ProgressionSystem.Instance();
				int numUnlocks = daoPlayerUnlocks.NewUnlocks.Count;
				// Stops at the first new unlock whose type is a player title; other unlock types
				// do not set the notification.
				for (int i = 0; i < numUnlocks; ++i)
				{
					string unlockItemString = daoPlayerUnlocks.NewUnlocks[i];
					Progression.UnlockDescription unlockDesc = progressionSystem.GetUnlockDescriptionFromId(unlockItemString);

					Progression.Shared.ERewardType rewardType = unlockDesc.GetUnlockType();

					if (rewardType == Progression.Shared.ERewardType.PlayerTitle)
					{
						newTitleUnlocked = true;
						break;
					}
				}

				m_buttonPlayerInfo.SetNotification(newTitleUnlocked);
			}
		}

		public override void Close(UiPage causativePage, bool force = false)
		{
			base.Close(causativePage, force);
		}

		public override void GameUpdate(UiTimeDelta timeDelta)
		{
			base.GameUpdate(timeDelta);
		}
	}
}
