/*
 * Declares a serializable ExtendedArray of GDDeployableReferenceName values; the parameterless
 * constructor passes zero and the other passes the given size.
 */
using System;
using Engine;

namespace GameDesign
{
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
