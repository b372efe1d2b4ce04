using GameDesign;

namespace AI
{
    /// <summary>
    /// What the AI knows of a capture-the-flag flag.
    /// </summary>
    public class FlagInformation
    {
        private readonly GDContraptionObjectiveObject m_flag;

        public FlagInformation(GDContraptionObjectiveObject flag)
        {
            m_flag = flag;
        }

        public GDContraptionObjectiveObject Flag { get { return m_flag; } }
    }
}
