namespace Gameplay
{
    /// <summary>
    /// The level's intro: it lasts its sequence's duration, then the host starts the countdown.
    /// </summary>
    public class LevelFlowStateCommonIntro : LevelFlowState
    {
        private readonly IntroSequencePropertiesEntry m_introSequenceEntry;

        public LevelFlowStateCommonIntro(LevelFlow levelFlow, IntroSequencePropertiesEntry introSequenceEntry) : base(levelFlow)
        {
            m_introSequenceEntry = introSequenceEntry;
        }

        public IntroSequencePropertiesEntry IntroSequenceEntry { get { return m_introSequenceEntry; } }

        /// <summary>
        /// Seconds into the intro (the length of the last intro once it is over).
        /// </summary>
        public double ElapsedTime { get { return m_levelFlow.GetStateTime(ELevelFlowState.Intro); } }

        public override void OnUpdate()
        {
            if (IsHost && ElapsedTime >= m_introSequenceEntry.Duration)
            {
                m_levelFlow.RequestStateChange(ELevelFlowState.Starting);
            }
        }
    }
}
