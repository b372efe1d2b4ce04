namespace Engine.Audio
{
    /// <summary>
    /// The music flows of the game (nothing is played: the flow is kept as data).
    /// </summary>
    public class AudioFlowManager
    {
        private int m_resultsEventCount;
        private FlowType m_currentFlow;

        /// <summary>
        /// How many times the results music has been started.
        /// </summary>
        public int ResultsEventCount { get { return m_resultsEventCount; } }

        /// <summary>
        /// The flow of the part of the game shown, as last started.
        /// </summary>
        public FlowType CurrentFlow { get { return m_currentFlow; } }

        public void StartFlow(FlowType flow)
        {
            m_currentFlow = flow;
        }

        /// <summary>
        /// The local player's result is in: the results music starts.
        /// </summary>
        public void OnEventResults()
        {
            ++m_resultsEventCount;
        }
    }
}
