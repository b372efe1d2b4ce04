namespace Engine
{
    /// <summary>
    /// The menus, outside any level: the state the game starts in.
    /// </summary>
    public class GameStateFrontend : GameState
    {
        /// <summary>
        /// Closes the overlays left open (spinners, the HUD), as the title page does on entering.
        /// </summary>
        public static void CloseOverlayPages()
        {
            UI.OverlaySystem overlays = UI.OverlaySystem.Instance();
            if (overlays != null)
            {
                overlays.CloseAll();
            }
        }
    }
}
