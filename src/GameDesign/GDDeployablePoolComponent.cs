using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The deployables an owner (an entrant) places: for each deployable prefab, a pool of up to
    /// PoolSize instances, made as they are needed (those of the prefabs listed are made when the
    /// owner wakes). Spawning takes an instance back from the pool, or makes one, or recycles the
    /// oldest one out when the pool is full; the spawn checks of <see cref="GDActionSpawnDeployable"/>
    /// decide where a deployable goes and whether it goes at all.
    /// </summary>
    public class GDDeployablePoolComponent : GDComponent
    {
        [SerializeField]
        private GDDeployablePoolArray m_pools = new GDDeployablePoolArray(0);

        /// <summary>
        /// How many deployables of one prefab the owner may have out at once.
        /// </summary>
        [SerializeField]
        private int m_poolSize = 4;

        private readonly Dictionary<GameObject, List<GDDeployableObject>> m_instances = new Dictionary<GameObject, List<GDDeployableObject>>();
        private readonly List<ModelNode> m_nodes = new List<ModelNode>(4);
        private readonly Collider[] m_overlapResults = new Collider[16];

        /// <summary>
        /// Spawns a deployable for each spawn point of each object the action spawns relative to (its
        /// model nodes of the action's name, else the object's position) where the spawn checks
        /// allow it. In CurrentTransform mode, one deployable goes at the context's current position
        /// and rotation, spawned from the context's Self. The deployables take the spawning object's velocity as the action inherits
        /// it, plus the action's spawn speed along its spawn direction.
        /// </summary>
        public void ActivateDeployable(GDActionSpawnDeployable action, ref GDContext context)
        {
            if (action.SpawnMode == GDActionSpawnDeployable.ESpawnMode.CurrentTransform)
            {
                Vector3 origin = context.Self != null ? context.Self.CachedCentre : context.CurrentPosition;
                SpawnAtPoint(action, context.Self, origin, context.CurrentPosition, context.CurrentRotation, ref context);
                return;
            }

            List<GDObject> objects = context.SelectObjects(action.SpawnRelativeTo);
            for (int i = 0; i < objects.Count; ++i)
            {
                GDObject obj = objects[i];
                obj.GetModelNodes(action.SpawnPointModelNode, m_nodes);
                if (m_nodes.Count == 0)
                {
                    SpawnAtPoint(action, obj, obj.CachedCentre, obj.CachedPosition, obj.CachedRotation, ref context);
                    continue;
                }

                // In the Group rear test, the nodes move together by the pull-back of their average.
                Vector3 offset = Vector3.zero;
                if (action.TestRearCollisions && action.RearCollisionsTestMode == GDActionSpawnDeployable.ERearTestMode.Group)
                {
                    Vector3 average = Vector3.zero;
                    for (int j = 0; j < m_nodes.Count; ++j)
                    {
                        average += m_nodes[j].Transform.position;
                    }
                    average /= m_nodes.Count;
                    if (average != obj.CachedCentre)
                    {
                        offset = action.FixSpawnOrigin(obj.CachedCentre, average) - average;
                    }
                }
                for (int j = 0; j < m_nodes.Count; ++j)
                {
                    Transform node = m_nodes[j].Transform;
                    SpawnAtPoint(action, obj, obj.CachedCentre, node.position + offset, node.rotation, ref context);
                }
            }
            context.ReleaseSelectedObjects(objects);
        }

        /// <summary>
        /// Spawns one deployable at the position (as the spawn checks measured from originPosition
        /// allow and place it) with that rotation and velocity, spawned from the context's Self.
        /// </summary>
        public void ActivateDeployable(GDActionSpawnDeployable action, Vector3 originPosition, Vector3 position, Quaternion rotation, Vector3 velocity, ref GDContext context)
        {
            Vector3 spawnPosition;
            if (FindSpawnPosition(action, originPosition, position, out spawnPosition))
            {
                Spawn(action, spawnPosition, rotation, velocity, context.Self, ref context);
            }
        }

        /// <summary>
        /// Applies the action's spawn checks to the point: the Individual rear test pulls it back
        /// toward the origin, the If Allowed modes refuse it where CanSpawnAtPosition does, and the
        /// ground mode moves it down onto the ground. False when the deployable may not go there.
        /// </summary>
        private bool FindSpawnPosition(GDActionSpawnDeployable action, Vector3 originPosition, Vector3 position, out Vector3 spawnPosition)
        {
            spawnPosition = position;
            if (action.TestRearCollisions && action.RearCollisionsTestMode == GDActionSpawnDeployable.ERearTestMode.Individual && position != originPosition)
            {
                spawnPosition = action.FixSpawnOrigin(originPosition, position);
            }
            Vector3 groundPosition;
            switch (action.SpawnMode)
            {
                case GDActionSpawnDeployable.ESpawnMode.AtLocationIfAllowed:
                    return action.CanSpawnAtPosition(spawnPosition, originPosition, out groundPosition);
                case GDActionSpawnDeployable.ESpawnMode.OnTheGroundIfAllowed:
                    if (!action.CanSpawnAtPosition(spawnPosition, originPosition, out groundPosition))
                    {
                        return false;
                    }
                    spawnPosition = groundPosition;
                    return true;
                default:
                    return true;
            }
        }

        private void SpawnAtPoint(GDActionSpawnDeployable action, GDObject spawner, Vector3 originPosition, Vector3 position, Quaternion rotation, ref GDContext context)
        {
            Vector3 spawnPosition;
            if (!FindSpawnPosition(action, originPosition, position, out spawnPosition))
            {
                return;
            }
            Vector3 velocity = spawner != null ? spawner.GetVelocity() * action.InheritVelocity : Vector3.zero;
            if (action.SpawnVelocityDirection != null)
            {
                GDObject previousObject = context.CurrentObject;
                Vector3 previousPosition = context.CurrentPosition;
                Quaternion previousRotation = context.CurrentRotation;
                context.CurrentObject = spawner;
                context.CurrentPosition = spawnPosition;
                context.CurrentRotation = rotation;
                bool isValid;
                Vector3 direction = action.SpawnVelocityDirection.GetDirection(ref context, out isValid);
                if (isValid)
                {
                    velocity += direction * action.SpawnSpeed;
                }
                context.CurrentObject = previousObject;
                context.CurrentPosition = previousPosition;
                context.CurrentRotation = previousRotation;
            }
            Spawn(action, spawnPosition, rotation, velocity, spawner, ref context);
        }

        /// <summary>
        /// Deploys an instance of the action's prefab there, given to the owner of this component's
        /// object for the action's lifetime; the physical objects there go first when the action
        /// destroys them.
        /// </summary>
        private void Spawn(GDActionSpawnDeployable action, Vector3 position, Quaternion rotation, Vector3 velocity, GDObject spawner, ref GDContext context)
        {
            GDDeployableObject deployable = Acquire(action.DeployablePrefab);
            if (deployable == null)
            {
                return;
            }
            if (action.MakeSpawnTransformHorizontal)
            {
                Vector3 forward = rotation * Vector3.forward;
                forward.y = 0.0f;
                rotation = forward.sqrMagnitude > Vector3.kEpsilon ? Quaternion.LookRotation(forward) : Quaternion.identity;
            }
            if (action.DestroyPhysicalsOnSpawn)
            {
                DestroyPhysicals(position, action.SpawnTestSphereRadius, ref context);
            }
            deployable.Deploy(position, rotation, velocity, action.Lifetime, action.DisableCollisions, spawner, m_self.Owner, ref context);
        }

        /// <summary>
        /// Destroys the physical objects (crates and the like) within the radius of the point.
        /// </summary>
        private void DestroyPhysicals(Vector3 position, float radius, ref GDContext context)
        {
            int count = Physics.OverlapSphereNonAlloc(position, radius, m_overlapResults, GDConstants.SpawnDeployableCollisionMask, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < count; ++i)
            {
                GDObject obj = m_overlapResults[i].GetGDObject();
                if (obj != null && (obj.GetObjectCategory() & GDObjectCategory.PhysicalObject) != 0)
                {
                    obj.SetStatus(GDObjectStatus.Destroyed, ref context);
                }
            }
        }

        /// <summary>
        /// An instance of the prefab ready to deploy: a pooled one, else a new one while the pool is
        /// not full (it holds at least one), else the oldest one out, expired and recycled. Null for
        /// a prefab without a deployable.
        /// </summary>
        private GDDeployableObject Acquire(GameObject prefab)
        {
            List<GDDeployableObject> instances = GetPool(prefab);
            if (instances == null)
            {
                return null;
            }
            GDDeployableObject oldest = null;
            for (int i = 0; i < instances.Count; ++i)
            {
                if (!instances[i].IsDeployed)
                {
                    return instances[i];
                }
                if (oldest == null || instances[i].SpawnTime < oldest.SpawnTime)
                {
                    oldest = instances[i];
                }
            }
            if (instances.Count < Mathf.Max(m_poolSize, 1))
            {
                return CreateInstance(prefab, instances);
            }
            oldest.Expire();
            oldest.Recycle();
            return oldest;
        }

        /// <summary>
        /// The prefab's instances, less those destroyed meanwhile; null (with an error logged) for a prefab
        /// that is not a deployable.
        /// </summary>
        private List<GDDeployableObject> GetPool(GameObject prefab)
        {
            List<GDDeployableObject> instances = null;
            if (prefab == null || !m_instances.TryGetValue(prefab, out instances))
            {
                if (prefab == null || prefab.GetComponent<GDDeployableObject>() == null)
                {
                    Debug.LogError("GDDeployablePoolComponent: " + prefab + " is not a deployable prefab");
                    return null;
                }
                instances = new List<GDDeployableObject>(m_poolSize);
                m_instances.Add(prefab, instances);
            }
            instances.RemoveAll(instance => instance == null);
            return instances;
        }

        /// <summary>
        /// A new instance of the prefab, kept inactive in the pool until it is deployed.
        /// </summary>
        private GDDeployableObject CreateInstance(GameObject prefab, List<GDDeployableObject> instances)
        {
            GameObject copy = Instantiate(prefab);
            copy.SetActive(false);
            GDDeployableObject instance = copy.GetComponent<GDDeployableObject>();
            instances.Add(instance);
            return instance;
        }

        /// <summary>
        /// The pools of the listed prefabs are filled when the owner wakes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            for (int i = 0; i < m_pools.Length; ++i)
            {
                List<GDDeployableObject> instances = GetPool(m_pools[i]);
                while (instances != null && instances.Count < m_poolSize)
                {
                    CreateInstance(m_pools[i], instances);
                }
            }
        }
    }
}
