/*
 * Declares a debug game mode that adds nothing to the shared settings.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;


namespace Gameplay
{
	[Serializable]
	public class GameModeDebugProperties : GameModeProperties
	{

	}
}
