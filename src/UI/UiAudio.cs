using Engine.Audio;

namespace UI
{
    /// <summary>
    /// The sounds the menus play themselves.
    /// </summary>
    public static class UiAudio
    {
        /// <summary>
        /// A sound event of the description, for a page to play when it needs.
        /// </summary>
        public static SoundEvent CreateUISoundEvent(SoundEventDescription description)
        {
            return new SoundEvent(description);
        }
    }
}
