namespace OnlineServices
{
    /// <summary>
    /// The HTTP method of an EgoNet call; its name is the RestSharp method of the request.
    /// </summary>
    public enum PostMethod
    {
        POST,
    }
}
