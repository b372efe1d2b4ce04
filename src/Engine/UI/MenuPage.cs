namespace Engine.UI
{
    /// <summary>
    /// A full-screen page of the menu system; one is shown at a time and Back returns through the
    /// pages passed.
    /// </summary>
    public abstract class MenuPage : UiPage
    {
        /// <summary>
        /// Whether the voice-chat info of the players is shown over the page.
        /// </summary>
        protected bool m_showVoipInfo;

        public bool ShowVoipInfo
        {
            get { return m_showVoipInfo; }
        }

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
