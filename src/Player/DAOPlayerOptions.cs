using Engine;
using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// A player's options, saved with the profile: pad rumble, pad layout, colour-blind mode, custom
    /// keyboard keys and the volume.
    /// </summary>
    public class DAOPlayerOptions : DataAccessObject
    {
        public enum EColourBlindMode
        {
            Disabled,
            ModeA,
            ModeB,
            ModeC,
        }

        public DAOPlayerOptions()
        {
            AddProperty("PadRumbleEnabled", DataAccessPropertyFlags.CloudShared, () => PadRumbleEnabled, value => PadRumbleEnabled = value);
            AddProperty("JoypadConfigurationID", DataAccessPropertyFlags.CloudShared, () => joypadConfigurationID, value => joypadConfigurationID = value);
            AddProperty("ColourBlindMode", DataAccessPropertyFlags.CloudShared, () => ColourBlindMode, value => ColourBlindMode = value);
            AddProperty("CustomKeyBindings", DataAccessPropertyFlags.CloudShared, () => CustomKeyBindings, value => CustomKeyBindings = value);
            AddProperty("MasterVolume", DataAccessPropertyFlags.CloudShared, () => MasterVolume, value => MasterVolume = value);
        }

        public bool PadRumbleEnabled { get; set; } = true;

        public int joypadConfigurationID { get; set; }

        public EColourBlindMode ColourBlindMode { get; set; }

        /// <summary>
        /// The key code of each keyboard action the player rebound, by action index; -1 for an
        /// action left on its default key. Empty when nothing was rebound.
        /// </summary>
        public int[] CustomKeyBindings { get; set; } = new int[0];

        /// <summary>
        /// The volume of all the game's sound, 0..1.
        /// </summary>
        public float MasterVolume { get; set; } = 1f;

        /// <summary>
        /// Gives the custom keys to the keyboards of the input module, which then read them.
        /// </summary>
        public void SetupCustomkeybindings()
        {
            GameInputModule module = GameInputModule.Instance();
            if (module == null)
            {
                return;
            }
            InputProvider[] providers = module.AllInputProviders;
            for (int i = 0; i < providers.Length; ++i)
            {
                KeyboardWin keyboard = providers[i] as KeyboardWin;
                if (keyboard != null)
                {
                    keyboard.SetCustomKeyBindings(CustomKeyBindings);
                    keyboard.UpdateCustomBindingSet();
                    keyboard.SwitchToCustomBindingSet();
                }
            }
        }

        /// <summary>
        /// The key of the keyboard action: the player's own, else the default one.
        /// </summary>
        public int GetCustomKeyForSetting(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings setting)
        {
            int index = (int)setting;
            if (index < CustomKeyBindings.Length && CustomKeyBindings[index] >= 0)
            {
                return CustomKeyBindings[index];
            }
            int[] defaults = KeyboardWin.GetDefaultKeys();
            return index < defaults.Length ? defaults[index] : -1;
        }

        /// <summary>
        /// Gives the keyboard action the player's key (-1: back to the default) and hands the
        /// custom keys to the keyboards.
        /// </summary>
        public void SetCustomKeyForSetting(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings setting, int key)
        {
            int index = (int)setting;
            if (index >= CustomKeyBindings.Length)
            {
                int[] keys = new int[index + 1];
                for (int i = 0; i < keys.Length; ++i)
                {
                    keys[i] = i < CustomKeyBindings.Length ? CustomKeyBindings[i] : -1;
                }
                CustomKeyBindings = keys;
            }
            CustomKeyBindings[index] = key;
            SetupCustomkeybindings();
        }

        /// <summary>
        /// Sets the game's volume from the options.
        /// </summary>
        public void ApplyAudio()
        {
            UnityEngine.AudioListener.volume = MasterVolume;
        }
    }
}
