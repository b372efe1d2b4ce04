namespace Engine
{
    /// <summary>
    /// The menus, outside any level: the state the game starts in. Back from a level, the loading
    /// page gives way to the page the level was launched from.
    /// </summary>
    public class GameStateFrontend : GameState
    {
        private bool m_loading;

        public override void Activate()
        {
            UI.MenuSystem menus = UI.MenuSystem.Instance();
            m_loading = menus != null && menus.ActivePage is global::UI.MP_Loading;
        }

        public override void Update()
        {
            if (m_loading)
            {
                m_loading = false;
                UI.MenuSystem.Instance().Back();
            }
        }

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
