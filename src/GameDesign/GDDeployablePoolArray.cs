using System;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The deployable prefabs (objects carrying a <see cref="GDDeployableObject"/>) an object keeps
    /// pools of; a prefab is the key of its pool, as <see cref="GDActionSpawnDeployable.DeployablePrefab"/>
    /// names it.
    /// </summary>
    [Serializable]
    public class GDDeployablePoolArray : ExtendedArray<GameObject>
    {
        public GDDeployablePoolArray(int size) : base(size)
        {
        }
    }
}
