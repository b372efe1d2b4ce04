namespace Engine.UI
{
    /// <summary>
    /// A full-screen page of the menu system; one is shown at a time and Back returns through the
    /// pages passed.
    /// </summary>
    public abstract class MenuPage : UiPage
    {
        /// <summary>
        /// Goes back to the page before; the handler that views bind to Back on pages without
        /// their own.
        /// </summary>
        [UiActionable]
        public void OnMenuBack()
        {
            MenuSystem.Instance().Back();
        }
    }
}
