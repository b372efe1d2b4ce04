using Engine.Audio;
using Gameplay;

namespace GameDesign
{
    /// <summary>
    /// An emote a vehicle plays (a greeting, a taunt): its sound is chosen from the emote's event
    /// and the voice of the vehicle.
    /// </summary>
    public static class GDEmoteInstance
    {
        /// <summary>
        /// The sound of the emote event: with Reference behaviour in the voice of the vehicle
        /// (the one given, else the source's vehicle choice, else the source's name), as
        /// "voice_event"; the variation (when above 0) and the suffix are added to the name. A
        /// one-shot does not loop.
        /// </summary>
        public static SoundEventDescription ComputeSoundDescription(EmoteBespokeBehaviour behaviour, string eventName, VehicleProperties vehicle, GDObject source, bool isOneShot, int variation, string suffix)
        {
            string name = eventName;
            if (behaviour == EmoteBespokeBehaviour.Reference)
            {
                string voice = vehicle != null ? vehicle.VehicleName : null;
                GDAvatarVehicleObject avatar = source as GDAvatarVehicleObject;
                if (voice == null && avatar != null && avatar.VehicleChoice != null)
                {
                    voice = avatar.VehicleChoice.VehicleName;
                }
                if (voice == null && source != null)
                {
                    voice = source.name;
                }
                if (!string.IsNullOrEmpty(voice))
                {
                    name = voice + "_" + eventName;
                }
            }
            if (variation > 0)
            {
                name += "_" + variation;
            }
            return new SoundEventDescription(name + suffix, !isOneShot, 0f);
        }
    }
}
