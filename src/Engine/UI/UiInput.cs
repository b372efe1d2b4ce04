using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The menu inputs and the keys and pad buttons that give them: on the keyboard Return is A,
    /// Escape is B and pauses, the Y key is Y and the arrows move; on a pad the face buttons,
    /// start and the left stick.
    /// </summary>
    public class UiInput
    {
        public enum EInputType
        {
            A,
            B,
            Y,
            Up,
            Down,
            Left,
            Right,
            Pause,
        }

        /// <summary>
        /// The pad button of each input, by EInputType; -1 for the moves, which come from the
        /// left stick.
        /// </summary>
        private static readonly int[] s_padButtons = { 0, 1, 3, -1, -1, -1, -1, 7 };

        /// <summary>
        /// True when one of the persona's current devices gave the input this frame.
        /// </summary>
        public static bool WasPressed(Persona persona, EInputType input)
        {
            if (persona == null || persona.InputCollector == null)
            {
                return false;
            }
            System.Collections.Generic.List<InputProvider> providers = persona.InputCollector.GetCurrentProviders();
            for (int i = 0; i < providers.Count; ++i)
            {
                if (WasPressed(providers[i], input))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the device gave the input this frame.
        /// </summary>
        public static bool WasPressed(InputProvider provider, EInputType input)
        {
            JoypadWin pad = provider as JoypadWin;
            if (pad != null)
            {
                switch (input)
                {
                    case EInputType.Up:
                        return pad.StickMovedThisFrame(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y, 1);
                    case EInputType.Down:
                        return pad.StickMovedThisFrame(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y, -1);
                    case EInputType.Left:
                        return pad.StickMovedThisFrame(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_X, -1);
                    case EInputType.Right:
                        return pad.StickMovedThisFrame(CommonGamePad.CommonAxes.AXIS_LEFT_STICK_X, 1);
                }
                return pad.GetButtonDown(s_padButtons[(int)input]);
            }
            if (provider is KeyboardWin)
            {
                switch (input)
                {
                    case EInputType.A:
                        return Input.GetKeyDown(KeyCode.Return);
                    case EInputType.B:
                    case EInputType.Pause:
                        return Input.GetKeyDown(KeyCode.Escape);
                    case EInputType.Y:
                        return Input.GetKeyDown(KeyCode.Y);
                    case EInputType.Up:
                        return Input.GetKeyDown(KeyCode.UpArrow);
                    case EInputType.Down:
                        return Input.GetKeyDown(KeyCode.DownArrow);
                    case EInputType.Left:
                        return Input.GetKeyDown(KeyCode.LeftArrow);
                    case EInputType.Right:
                        return Input.GetKeyDown(KeyCode.RightArrow);
                }
            }
            return false;
        }
    }
}
