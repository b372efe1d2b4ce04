namespace Engine
{
    /// <summary>
    /// One input device of the machine (the keyboard, a pad), as the game module lists it.
    /// </summary>
    public abstract class InputProvider
    {
        public abstract GameInputModule.eDeviceType GetDeviceType();

        /// <summary>
        /// True when the device was used this frame (a key or button went down).
        /// </summary>
        public abstract bool ActivatedThisFrame();

        /// <summary>
        /// The position of an axis of the device, -1 to 1; devices without that axis give 0.
        /// </summary>
        public virtual float GetAxisValue(CommonGamePad.CommonAxes axis)
        {
            return 0f;
        }

        /// <summary>
        /// True while a device that was plugged in is unplugged.
        /// </summary>
        public virtual bool IsDisconnected()
        {
            return false;
        }

        public bool IsConnected()
        {
            return !IsDisconnected();
        }
    }
}
