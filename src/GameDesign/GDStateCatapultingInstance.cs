namespace GameDesign
{
    /// <summary>
    /// The running catapulting state: the asset adds nothing to a state, so it runs as the base
    /// state does (its actions and modifications while active).
    /// </summary>
    public class GDStateCatapultingInstance : GDStateInstance
    {
        public GDStateCatapultingInstance(GDState state, GDObject owner) : base(state, owner)
        {
        }
    }
}
