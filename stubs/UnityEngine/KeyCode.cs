// Stand-in for the Unity engine: KeyCode (the keys the game's files name).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        JoystickButton0 = 330,
        Joystick1Button0 = 350,
    }
}
