namespace Multiplayer
{
    /// <summary>
    /// The ids of the game's own network messages; UNET's own ids go up to 47.
    /// </summary>
    public enum MessageType : short
    {
        /// <summary>
        /// A client's persona sends its network-shared data to the host.
        /// </summary>
        ClientPersonaUpdated_NetShared = 48,

        /// <summary>
        /// The host sends the match settings (the level loading context's network-shared data) to
        /// a client whose player joins.
        /// </summary>
        HostLevelLoadingUpdated_NetShared = 49,
    }
}
