using System.Collections.Generic;

namespace OnlineServices.Contracts
{
    /// <summary>
    /// A mutator of a playlist: the rule's name and its value.
    /// </summary>
    public class PlaylistMutator
    {
        public string Name;
        public double? Parameter1;
    }

    /// <summary>
    /// A playlist offered by the server: the lobby type it is for (Type) and the kind of matches
    /// (SubType), both in lower case, with the modes, levels, vehicles and mutators it plays.
    /// </summary>
    public class Playlist
    {
        public string Type;
        public string SubType;
        public List<string> GameModes = new List<string>();
        public List<string> Levels = new List<string>();
        public List<string> Vehicles = new List<string>();
        public List<PlaylistMutator> Mutators = new List<PlaylistMutator>();
    }

    public class GetPlaylistsResult
    {
        public string Error;
        public List<Playlist> Playlists = new List<Playlist>();
    }
}
