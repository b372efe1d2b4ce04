namespace OnlineServices.Contracts
{
    /// <summary>
    /// The signed-in player's place; Rank is 0 while the player has no points on the leaderboard.
    /// </summary>
    public class UserRank
    {
        public int Rank;
        public int Points;
    }
}
