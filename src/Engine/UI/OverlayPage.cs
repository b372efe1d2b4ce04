namespace Engine.UI
{
    /// <summary>
    /// A page shown over the menu page or the game (the HUD, vehicle selection), run by the
    /// overlay system; several can be open at once.
    /// </summary>
    public abstract class OverlayPage : UiPage
    {
        /// <summary>
        /// While an open overlay has the focus, only the overlays with the focus take the players'
        /// input.
        /// </summary>
        public bool Focus { get; set; }
    }
}
