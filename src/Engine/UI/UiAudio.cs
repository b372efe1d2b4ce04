using Engine.Audio;

namespace Engine.UI
{
    /// <summary>
    /// The sounds of the menus: played flat, not placed in the world.
    /// </summary>
    public static class UiAudio
    {
        public static SoundEvent CreateUISoundEvent(SoundEventDescription description)
        {
            return new SoundEvent(description != null ? description : new SoundEventDescription());
        }
    }
}
