namespace GameDesign
{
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
