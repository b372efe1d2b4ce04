using System;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A fixed array of objects (markers, positions).
    /// </summary>
    [Serializable]
    public class GameObjectFixedArray : ExtendedArray<GameObject>
    {
        public GameObjectFixedArray(int size) : base(size)
        {
        }
    }
}
