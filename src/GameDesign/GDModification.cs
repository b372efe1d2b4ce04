namespace GameDesign
{
    /// <summary>
    /// A change to the rules of an object that states (and other actors such as contraptions)
    /// switch on while they hold it, some with a value.
    /// </summary>
    public enum GDModification
    {
        HideVehicle,

        /// <summary>
        /// The object's progress on the track is not counted.
        /// </summary>
        FreezeProgress,

        /// <summary>
        /// The player may drive the vehicle and use its weapons.
        /// </summary>
        PlayerControllable,

        /// <summary>
        /// Scales the firing rate of the object's weapons by the value.
        /// </summary>
        FiringRateMultiplier,

        EliminationImmunity,
    }
}
