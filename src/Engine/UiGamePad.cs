using Engine.UI;

namespace Engine
{
    /// <summary>
    /// The menu buttons of one persona, read from the current devices of its input collector.
    /// </summary>
    public class UiGamePad : CommonGamePad
    {
        private readonly InputCollector m_collector;

        public UiGamePad(InputCollector collector)
        {
            m_collector = collector;
        }

        /// <summary>
        /// True when one of the persona's current devices pressed the button this frame (on the
        /// keyboard, the key of the matching menu input).
        /// </summary>
        public bool _GetButtonPressed(CommonButtons button)
        {
            UiInput.EInputType input = button == CommonButtons.BUTTON_A ? UiInput.EInputType.A : UiInput.EInputType.B;
            foreach (InputProvider provider in m_collector.GetCurrentProviders())
            {
                if (provider != null && UiInput.WasPressed(provider, input))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
