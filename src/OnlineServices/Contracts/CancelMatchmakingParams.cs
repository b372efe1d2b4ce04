namespace OnlineServices.Contracts
{
    /// <summary>
    /// Takes the group out of the matchmaking queue it entered with the same values.
    /// </summary>
    public class CancelMatchmakingParams
    {
        public string SessionToken;
        public string GroupLobbyId;
        public int NetworkVersion;
        public string GameType;
        public GameRuleSet RuleSet;
        public RankingType Ranking;
    }
}
