using Engine;

namespace Game
{
    /// <summary>
    /// Plays pad rumbles on a persona's pads while active. Its type is the key by which the
    /// persona's rumble is suppressed and let through on the input collector.
    /// </summary>
    public class PadRumbleEffectPlayer : InputEffectPlayer
    {
    }
}
