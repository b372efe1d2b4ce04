namespace Engine.UI
{
    /// <summary>
    /// The error popups of the front end; the name gives the popup's body text key
    /// ("lng_error_" + name).
    /// </summary>
    public enum EErrorId
    {
        LeaveGroupToPressStart,
        CancelMatchmakingToPressStart,
        UnableToAccessLeaderboards,
        FailedToCancelMatchmaking,
    }
}
