namespace Engine
{
    public class CommonGamePad
    {
        public enum CommonAxes
        {
            AXIS_LEFT_STICK_X,
            AXIS_LEFT_STICK_Y,
        }

        /// <summary>
        /// The face buttons of a pad: A confirms, B cancels.
        /// </summary>
        public enum CommonButtons
        {
            BUTTON_A,
            BUTTON_B,
        }
    }
}
