/*
 * Extends the battle settings with point-scored and point-lost action lists for each of up to four
 * local players. The lists are stored in a table keyed by enum and looked up by integer index.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;


namespace Gameplay
{
	[Serializable]
	public class GameModeLocalDeathmatchProperties : BattleModeProperties
	{
		/// <summary>
		/// Ordinals run from PlayerOne at 0 to PlayerFour at 3, matching the integer that
		/// GetPlayerActions receives.
		/// </summary>
		public enum ELocalPlayerIndex
		{
			PlayerOne,
			PlayerTwo,
			PlayerThree,
			PlayerFour
		}

		[Serializable]
		public class PerPlayerActions
		{
    		[SerializeField]
    		private GDActionArray                   m_onPointScoredActions         =   null;
    		[SerializeField]
    		private GDActionArray                   m_onPointLostActions           =   null;

    		public GDActionArray OnPointScoredActions {get{return m_onPointScoredActions;}}
    		public GDActionArray OnPointLostActions {get{return m_onPointLostActions;}}
		}

		[Serializable]
		public class PlayerSpecificActions		:	EnumeratedProperties<ELocalPlayerIndex, PerPlayerActions>
		{
			/// <summary>
			/// Supplies null for every enum index instead of constructing a PerPlayerActions.
			/// </summary>
			protected override PerPlayerActions CreateInstance(int enumIndex)
			{
				return null;
			}
		}


		/// <summary>
		/// Starts null. GetPlayerActions indexes it directly, so it relies on serialized data
		/// having filled it.
		/// </summary>
		[SerializeField]
		private PlayerSpecificActions 		m_playerSpecificActions							=	null;


		/// <summary>
		/// playerIndex 0 to 3 selects PlayerOne to PlayerFour.
		/// </summary>
		public PerPlayerActions GetPlayerActions(int playerIndex)
		{
			return m_playerSpecificActions[playerIndex];
		}
	}
}
