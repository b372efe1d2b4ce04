using System.Collections.Generic;

namespace OnlineServices.Contracts
{
    /// <summary>
    /// The server-driven settings, one entry per named value.
    /// </summary>
    public class ServerValues
    {
        public List<GameConfigEntry> Entries;
    }
}
