namespace Gameplay
{
    /// <summary>
    /// How the players of a local game pick their vehicles: not chosen yet, each freely, or all
    /// the same vehicle.
    /// </summary>
    public enum ECarSelection
    {
        NotSelected,
        Free,
        Same,
    }
}
