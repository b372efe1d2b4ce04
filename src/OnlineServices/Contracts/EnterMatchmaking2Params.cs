namespace OnlineServices.Contracts
{
    /// <summary>
    /// Puts a group (its Steam lobby id, and the lobby it would host a game in) in the matchmaking
    /// queue of its game type, rule set and ranking. IgnoreMinimumMatchRequirements lets the server
    /// match it with fewer players than a game needs, even alone.
    /// </summary>
    public class EnterMatchmaking2Params
    {
        public string SessionToken;
        public string GroupLobbyId;
        public string GameLobbyId;
        public int NetworkVersion;
        public string GameType;
        public int GroupSize;
        public int SkillLevel;
        public GameRuleSet RuleSet;
        public RankingType Ranking;
        public bool IgnoreMinimumMatchRequirements;
        public HostAssignmentType HostAssignment;
        public TimeoutOverrideType Timeout;
    }
}
