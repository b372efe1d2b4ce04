namespace Engine.Audio
{
    /// <summary>
    /// The game's audio: whether the front-end menus are up, which some sounds are kept quiet in.
    /// </summary>
    public class AudioSystem
    {
        private static bool s_isFrontEnd;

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
