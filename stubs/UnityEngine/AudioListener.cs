// Stand-in for the Unity engine: AudioListener, a data holder for the master volume (nothing is played).
namespace UnityEngine
{
    public static class AudioListener
    {
        /// <summary>
        /// The volume of all sound, 0..1.
        /// </summary>
        public static float volume { get; set; } = 1f;
    }
}
