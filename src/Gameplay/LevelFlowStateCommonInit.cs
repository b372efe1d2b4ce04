namespace Gameplay
{
    /// <summary>
    /// The level is setting up: the host starts the vehicle selection once the local lead's
    /// entrant is in the level.
    /// </summary>
    public class LevelFlowStateCommonInit : LevelFlowState
    {
        public LevelFlowStateCommonInit(LevelFlow levelFlow) : base(levelFlow)
        {
        }

        public override void OnUpdate()
        {
            if (IsHost && EntrantSystem.Instance().LocalLeadEntrant != null)
            {
                m_levelFlow.RequestStateChange(ELevelFlowState.VehicleSelection);
            }
        }
    }
}
