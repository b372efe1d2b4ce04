using Engine;

namespace Gameplay
{
    /// <summary>
    /// The level flow of the modes without rounds: set-up, intro, countdown, play under the time
    /// limit (with overtime on a tied score), finish and outro.
    /// </summary>
    public class LevelFlowDefault : LevelFlow
    {
        public LevelFlowDefault(LevelFlowSystem system) : base(system)
        {
        }

        /// <summary>
        /// True in a team match while both teams have the same score, other than none at all (the
        /// 0 of a flow that keeps no team score).
        /// </summary>
        public virtual bool IsScoreTied()
        {
            int score = GetTeamScore(TeamManager.TeamID.TeamA);
            return LevelLoadingContext.Instance().TeamsEnabled && score != 0 && score == GetTeamScore(TeamManager.TeamID.TeamB);
        }

        protected override void RegisterLevelFlowStates()
        {
            LevelFlowProperties properties = GameAssetSystem.GetAsset<LevelFlowProperties>();
            RegisterState(ELevelFlowState.Init, new LevelFlowStateCommonInit(this));
            RegisterState(ELevelFlowState.VehicleSelection, new LevelFlowStateCommonVehicleSelection(this));
            RegisterState(ELevelFlowState.Intro, new LevelFlowStateCommonIntro(this, properties.IntroSequence));
            RegisterState(ELevelFlowState.Starting, new LevelFlowStateCommonStarting(this, properties.CountdownDuration));
            RegisterState(ELevelFlowState.Playing, new LevelFlowStateCommonPlaying(this));
            RegisterState(ELevelFlowState.Finishing, new LevelFlowStateCommonFinishing(this, properties.FinishingDuration));
            RegisterState(ELevelFlowState.Outro, new LevelFlowStateCommonOutro(this, properties.OutroDuration));
        }
    }
}
