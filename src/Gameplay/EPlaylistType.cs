namespace Gameplay
{
    /// <summary>
    /// The kind of matches a player asks matchmaking for. The lower-case name is the playlist's
    /// sub type on the server. Count stands for none chosen.
    /// </summary>
    public enum EPlaylistType
    {
        Race,
        Battle,
        Elimination,
        Random,
        Count,
    }
}
