using UnityEngine;

namespace Game
{
    /// <summary>
    /// A shake of a player's camera, as a design asset.
    /// </summary>
    public class CameraShakeEffect : ScriptableObject
    {
    }
}
