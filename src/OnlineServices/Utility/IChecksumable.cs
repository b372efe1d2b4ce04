namespace OnlineServices.Utility
{
    /// <summary>
    /// Data that adds what must match between machines to a checksum.
    /// </summary>
    public interface IChecksumable
    {
        void AppendToChecksum(SDBMHash hash);
    }
}
