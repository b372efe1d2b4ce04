namespace OnlineServices.Contracts
{
    /// <summary>
    /// The player's total after the points were added.
    /// </summary>
    public class AddPointsResult
    {
        public int TotalPoints;
    }
}
