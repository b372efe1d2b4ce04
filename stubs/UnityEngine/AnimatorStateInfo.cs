// Stand-in for the Unity engine: AnimatorStateInfo (the state a layer of an Animator is in).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int m_fullPathHash;

        internal AnimatorStateInfo(int fullPathHash)
        {
            m_fullPathHash = fullPathHash;
        }

        public int fullPathHash
        {
            get { return m_fullPathHash; }
        }
    }
}
