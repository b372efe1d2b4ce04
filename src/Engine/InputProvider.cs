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
        /// True while a device that was plugged in is unplugged.
        /// </summary>
        public virtual bool IsDisconnected()
        {
            return false;
        }

        /// <summary>
        /// True while the device can be used (it is not unplugged).
        /// </summary>
        public bool IsConnected()
        {
            return !IsDisconnected();
        }
    }
}
