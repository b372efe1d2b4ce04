/*
 * Adds one serialized action list, exposed as VehicleDestroyed, to the shared mode settings.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;


namespace Gameplay
{

	[Serializable]
	public class GameModeBountyProperties	:	GameModeProperties
	{
		[SerializeField]
		private GDActionArray					m_onVehicleDestroyed			=	new GDActionArray(1);

		public GDActionArray 					VehicleDestroyed					{ get { return m_onVehicleDestroyed; } }
	}
}
