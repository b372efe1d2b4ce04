using Gameplay;

namespace GameDesign
{
    /// <summary>
    /// The player flow of most modes: the entrant plays while the level plays and is done once the
    /// level finishes.
    /// </summary>
    public class PlayerFlowDefault : PlayerFlow
    {
        public PlayerFlowDefault(GDPlayerFlowComponent component) : base(component)
        {
        }

        protected override EPlayerFlowState SelectState(ELevelFlowState levelState)
        {
            switch (levelState)
            {
                case ELevelFlowState.Playing:
                    return EPlayerFlowState.Playing;
                case ELevelFlowState.Finishing:
                case ELevelFlowState.Outro:
                    return EPlayerFlowState.Finished;
                default:
                    return EPlayerFlowState.Waiting;
            }
        }
    }
}
