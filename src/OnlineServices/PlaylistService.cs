/*
 * Wraps the Matchmaking GetPlaylists call. It fills GetPlaylistsParams with the session token,
 * passes it to ServiceCaller, and turns the reply into exactly one call of the completion
 * delegate.
 */
using OnlineServices.Contracts;

namespace OnlineServices
{
    /// <summary>
    /// Fetches the playlists that matchmaking offers (the matches of each lobby type).
    /// </summary>
    public static class PlaylistService
    {
        public delegate void OnGetPlaylistsDelegate(bool success, string error, GetPlaylistsResult playlists);

        public static void GetPlaylists(string sessionToken, OnGetPlaylistsDelegate onCompletionDelegate)
        {
            GetPlaylistsParams parameters = new GetPlaylistsParams();
            parameters.SessionToken = sessionToken;

            ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "GetPlaylists", parameters, (success, response) =>
            {
                GetPlaylistsResult playlists = success ? ServiceCaller.ConvertResponse<GetPlaylistsResult>(response) : null;
                // A result whose Playlists is null also counts as a failure, so success always
                // carries a non-null Playlists. The error is "Bad Response" when the call itself
                // succeeded; otherwise it is the raw response text.
                if (playlists != null && playlists.Playlists != null)
                {
                    onCompletionDelegate(true, null, playlists);
                }
                else
                {
                    onCompletionDelegate(false, success ? "Bad Response" : response, null);
                }
            }, 15);
        }
    }
}
