namespace OnlineServices.Contracts
{
    /// <summary>
    /// The platform whose account signs in to the online services.
    /// </summary>
    public enum AccountPlatformType
    {
        Steam,
    }
}
