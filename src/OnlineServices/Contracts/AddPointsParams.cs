namespace OnlineServices.Contracts
{
    /// <summary>
    /// Points earned by the signed-in player, added to the total that the leaderboards rank.
    /// </summary>
    public class AddPointsParams
    {
        public string SessionToken;
        public int Points;
    }
}
