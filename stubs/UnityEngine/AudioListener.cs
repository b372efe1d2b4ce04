// Stand-in for the Unity engine: AudioListener, the component whose object's pose sounds are heard
// from, and a data holder for the master volume (nothing is played).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        /// <summary>
        /// The volume of all sound, 0..1.
        /// </summary>
        public static float volume { get; set; } = 1f;
    }
}
