namespace OnlineServices.Contracts
{
    /// <summary>
    /// One server-driven setting; Name matches a ServerConfiguration.KnowValues member name.
    /// </summary>
    public class GameConfigEntry
    {
        public string Name;
        public int Value;
    }
}
