/*
 * Declares GDColliderArray, a serializable ExtendedArray of Unity Colliders built with a given
 * size.
 */
using System;
using Engine;
using UnityEngine;

namespace GameDesign
{
    [Serializable]
    public class GDColliderArray : ExtendedArray<Collider>
    {
        public GDColliderArray(int size) : base(size)
        {
        }
    }
}
