namespace Progression.Shared
{
    /// <summary>
    /// What an unlock gives: a garage item (a vehicle) or a title for the player.
    /// </summary>
    public enum ERewardType
    {
        Vehicle,
        PlayerTitle,
    }
}
