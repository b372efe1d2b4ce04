using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// The deployable prefabs an object keeps pools of.
    /// </summary>
    [Serializable]
    public class GDDeployablePoolArray : ExtendedArray<GDObject>
    {
        public GDDeployablePoolArray(int size) : base(size)
        {
        }
    }
}
