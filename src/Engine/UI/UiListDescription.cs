using Player;

namespace Engine.UI
{
    /// <summary>
    /// A list widget: its row views and the scrolling list that fills them. Selected, it takes up
    /// and down to move through its rows while its page is on its default actions; an override set
    /// (a key-binding page waiting for a key) holds it still.
    /// </summary>
    public class UiListDescription : UiSelectable
    {
        [ShowInUiEditor]
        public UiListEntry[] m_listEntries = new UiListEntry[0];

        private ScrollingList m_list;

        /// <summary>
        /// The row views on screen.
        /// </summary>
        public UiListEntry[] ListEntries
        {
            get { return m_listEntries; }
        }

        /// <summary>
        /// The scrolling list of the widget (a ScrollingList).
        /// </summary>
        public object GetListInstance()
        {
            if (m_list == null)
            {
                m_list = new ScrollingList(this);
            }
            return m_list;
        }

        public override bool _HandleInput(Persona persona)
        {
            UiActionSet actions = GetOwnerPage().CurrentActions;
            if (m_list == null || (actions != null && actions.m_name != UiPage.c_defaultActions))
            {
                return false;
            }
            if (UiInput.WasPressed(persona, UiInput.EInputType.Up))
            {
                return m_list.MoveBy(-1);
            }
            if (UiInput.WasPressed(persona, UiInput.EInputType.Down))
            {
                return m_list.MoveBy(1);
            }
            return false;
        }
    }
}
