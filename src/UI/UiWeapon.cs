using System;

namespace UI
{
    /// <summary>
    /// How the HUD shows a weapon that a game mode gives to every vehicle; the game mode settings
    /// hold it beside the weapon.
    /// </summary>
    [Serializable]
    public class UiWeapon
    {
    }
}
