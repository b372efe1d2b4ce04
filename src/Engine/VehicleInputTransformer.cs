namespace Engine
{
    /// <summary>
    /// A player's driving input as the vehicles read it.
    /// </summary>
    public class VehicleInputTransformer
    {
        /// <summary>
        /// -1 (full left) to 1 (full right).
        /// </summary>
        public float m_standardSteering;

        /// <summary>
        /// Reads the input from the pad: steering is its left stick across.
        /// </summary>
        public void Update(GameplayGamePad gamePad)
        {
            m_standardSteering = gamePad.GetAxisValue(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_X);
        }
    }
}
