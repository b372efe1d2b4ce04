/*
 * A ScriptableObject asset type that declares no fields or behaviour of its own.
 */
using UnityEngine;

namespace Game
{
    public class CameraShakeEffect : ScriptableObject
    {
    }
}
