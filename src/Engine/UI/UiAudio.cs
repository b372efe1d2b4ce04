using Engine.Audio;

namespace Engine.UI
{
    /// <summary>
    /// The sounds of the menus.
    /// </summary>
    public static class UiAudio
    {
        /// <summary>
        /// A sound event of the menus for the described sound, ready to play.
        /// </summary>
        public static SoundEvent CreateUISoundEvent(SoundEventDescription description)
        {
            return new SoundEvent(description);
        }
    }
}
