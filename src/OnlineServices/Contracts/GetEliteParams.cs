namespace OnlineServices.Contracts
{
    /// <summary>
    /// A page of the top of the leaderboard: NumResults entries from StartRank (1 is the top).
    /// </summary>
    public class GetEliteParams
    {
        public string SessionToken;
        public int StartRank;
        public int NumResults;
    }
}
