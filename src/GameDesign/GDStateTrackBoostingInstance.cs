namespace GameDesign
{
    /// <summary>
    /// The running track-boosting state: a timed state, whose duration the track may override on
    /// the asset before applying it.
    /// </summary>
    public class GDStateTrackBoostingInstance : GDStateTimedInstance
    {
        public GDStateTrackBoostingInstance(GDState state, GDObject owner) : base(state, owner)
        {
        }
    }
}
