using System;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A serialisable list of colliders.
    /// </summary>
    [Serializable]
    public class GDColliderArray : ExtendedArray<Collider>
    {
        public GDColliderArray(int size) : base(size)
        {
        }
    }
}
