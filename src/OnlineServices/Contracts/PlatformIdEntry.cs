namespace OnlineServices.Contracts
{
    /// <summary>
    /// One platform id (a Steam id as decimal text) in a request's list.
    /// </summary>
    public class PlatformIdEntry
    {
        public string PlatformId;
    }
}
