/*
 * The parameters PlaylistService.GetPlaylists sends: only the session token.
 */
namespace OnlineServices.Contracts
{
    public class GetPlaylistsParams
    {
        public string SessionToken;
    }
}
