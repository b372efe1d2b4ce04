namespace GameDesign
{
    /// <summary>
    /// Where an entrant is in the level: waiting for play, playing, wrecked and waiting to come
    /// back (elimination), or done.
    /// </summary>
    public enum EPlayerFlowState
    {
        Waiting,
        Playing,
        EliminationRespawning,
        Finished,
    }
}
