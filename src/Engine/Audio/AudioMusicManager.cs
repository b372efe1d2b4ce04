namespace Engine.Audio
{
    /// <summary>
    /// The music of the game (nothing is played: the track playing is kept as data). One track
    /// plays at a time; the title's track plays from the start.
    /// </summary>
    public class AudioMusicManager
    {
        private MusicType m_currentMusic = MusicType.Boot;

        public MusicType CurrentMusic { get { return m_currentMusic; } }

        /// <summary>
        /// The track plays, replacing the one playing; restart would start a track already playing
        /// from its beginning (nothing is heard, so it keeps playing either way).
        /// </summary>
        public void StartMusic(MusicType music, bool restart)
        {
            m_currentMusic = music;
        }
    }
}
