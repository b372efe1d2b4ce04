namespace OnlineServices
{
    /// <summary>
    /// The session with the game's online services.
    /// </summary>
    public static class Account
    {
        /// <summary>
        /// The token the services gave at login; null while logged out.
        /// </summary>
        public static string SessionToken { get; set; }
    }
}
