/*
 * Declares GameObjectFixedArray, a serializable ExtendedArray of GameObjects whose one constructor
 * passes the given size.
 */
using System;
using UnityEngine;

namespace Engine
{
    [Serializable]
    public class GameObjectFixedArray : ExtendedArray<GameObject>
    {
        public GameObjectFixedArray(int size) : base(size)
        {
        }
    }
}
