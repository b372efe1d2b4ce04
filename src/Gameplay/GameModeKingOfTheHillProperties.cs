/*
 * Declares a king-of-the-hill mode whose settings are only the shared base ones.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;


namespace Gameplay
{
	[Serializable]
    public class GameModeKingOfTheHillProperties : GameModeProperties
    {

    }
}
