using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Advances the game clocks when a sandbox scene is played on its own, without the GameManager.
    /// </summary>
    public class GameTimeSandboxUpdater : MonoBehaviour
    {
        void Update()
        {
            GameTime.Update();
        }
    }
}
