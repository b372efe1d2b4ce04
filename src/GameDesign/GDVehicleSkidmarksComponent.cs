namespace GameDesign
{
    /// <summary>
    /// The skidmarks that a vehicle's wheels leave.
    /// </summary>
    public class GDVehicleSkidmarksComponent : GDComponent
    {
        /// <summary>
        /// Which wheels leave marks.
        /// </summary>
        public enum EDraw
        {
            AllWheels,
        }
    }
}
