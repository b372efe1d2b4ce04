using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A deployable named rather than referenced: its name hashes as the deployable's
    /// <see cref="GDDeployable.NameHash"/> does.
    /// </summary>
    [Serializable]
    public class GDDeployableReferenceName
    {
        [SerializeField]
        private string m_name = string.Empty;

        public GDDeployableReferenceName(string name)
        {
            m_name = name;
        }

        public string Name { get { return m_name; } }
    }
}
