namespace Engine.Audio
{
    /// <summary>
    /// The music flows of the game (nothing is played: the flow is kept as data).
    /// </summary>
    public class AudioFlowManager
    {
        private int m_resultsEventCount;
        private readonly System.Collections.Generic.List<FlowType> m_activeFlows = new System.Collections.Generic.List<FlowType>();

        /// <summary>
        /// How many times the results music has been started.
        /// </summary>
        public int ResultsEventCount { get { return m_resultsEventCount; } }

        /// <summary>
        /// The local player's result is in: the results music starts.
        /// </summary>
        public void OnEventResults()
        {
            ++m_resultsEventCount;
        }

        /// <summary>
        /// The flow's music starts (a flow already going goes on).
        /// </summary>
        public void StartFlow(FlowType flow)
        {
            if (!m_activeFlows.Contains(flow))
            {
                m_activeFlows.Add(flow);
            }
        }

        public void StopFlow(FlowType flow)
        {
            m_activeFlows.Remove(flow);
        }

        public bool IsFlowActive(FlowType flow)
        {
            return m_activeFlows.Contains(flow);
        }
    }
}
