namespace Engine.Audio
{
    /// <summary>
    /// The game's audio: whether the front-end menus are up, which some sounds are kept quiet in,
    /// and the music flows.
    /// </summary>
    public class AudioSystem
    {
        private static bool s_isFrontEnd;
        private static readonly AudioSystem s_instance = new AudioSystem();

        /// <summary>
        /// The music flows: which music plays for the part of the game shown.
        /// </summary>
        public readonly AudioFlowManager m_flowManager = new AudioFlowManager();

        public readonly AudioMusicManager m_musicManager = new AudioMusicManager();

        public static AudioSystem Instance()
        {
            return s_instance;
        }

        public static bool IsFrontEnd()
        {
            return s_isFrontEnd;
        }

        /// <summary>
        /// Called as the front-end menus open (true) and as a level starts (false).
        /// </summary>
        public static void SetFrontEnd(bool isFrontEnd)
        {
            s_isFrontEnd = isFrontEnd;
        }
    }
}
