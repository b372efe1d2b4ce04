using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Deployables named by their asset names.
    /// </summary>
    [Serializable]
    public class GDDeployableReferenceNameArray : ExtendedArray<GDDeployableReferenceName>
    {
        public GDDeployableReferenceNameArray() : base(0)
        {
        }

        public GDDeployableReferenceNameArray(int size) : base(size)
        {
        }
    }
}
