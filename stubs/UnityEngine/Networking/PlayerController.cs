// Stand-in for the Unity engine: PlayerController, a local player slot of the client.
namespace UnityEngine.Networking
{
    public class PlayerController
    {
        public short playerControllerId = -1;
        public GameObject gameObject;

        public bool IsValid { get { return playerControllerId != -1; } }
    }
}
