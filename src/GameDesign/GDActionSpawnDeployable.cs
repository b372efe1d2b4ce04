/*
 * Holds the spawn settings of a deployable and the tests that decide where it may be placed.
 * Execute only finds the owner's GDDeployablePoolComponent and passes this action to
 * ActivateDeployable, which reads the settings through the public properties.
 * CanSpawnDeployable(context) tries each selected object's matching model nodes, or its position
 * when no node matches, and returns true at the first position that passes. For each position,
 * FixSpawnOrigin may pull it back toward the object centre; then, depending on the spawn mode,
 * CanSpawnAtPosition searches downward for exclusion-zone triggers and ground and calls
 * IntersectsWithObstacles. OnEnable caches the prefab's category and blocking-deployable hashes,
 * and all tests reuse the instance's scratch buffers.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{
    public class GDActionSpawnDeployable : GDAction
    {
        /// <summary>
        /// AtLocation and CurrentTransform run the placement test only when forceCheck is true.
        /// AtLocationIfAllowed always tests. OnTheGroundIfAllowed always tests and requires solid
        /// ground below.
        /// </summary>
        public enum ESpawnMode
        {
            AtLocation,
            AtLocationIfAllowed,
            OnTheGroundIfAllowed,
            CurrentTransform,
        }

        /// <summary>
        /// Individual pulls each spawn position back on its own. Group computes one offset from the
        /// average node position and applies it to every node, which keeps their spacing.
        /// </summary>
        public enum ERearTestMode
        {
            Individual,
            Group,
        }

        [SerializeField]
        private GDObjectSelectorSingle  m_deployableOwner   = GDObjectSelectorSingle.Owner;

        [SerializeField]
        [Tooltip("The prefab of the deployable. It will be instantiated when the deployable is spawned with GDActionSpawnDeployable")]
        private GameObject              m_deployablePrefab  = null;

        [SerializeField]
        [Tooltip("The object to use to decide where to spawn the deployable. If multiple objects are specified, a deployable will be spawned for each.")]
        private GDObjectSelectorAny     m_spawnRelativeTo = GDObjectSelectorAny.CurrentObject;

        [SerializeField]
        [Tooltip("The spawn mode. 'At Location' = always spawn at the location specified. 'At Location If Allowed' tests if the spawn location is valid.")]
        private ESpawnMode              m_spawnMode = ESpawnMode.AtLocation;

        
        [SerializeField]
        private bool                    m_faceCamera = false;
        [SerializeField]
        private bool                    m_testRearCollisions = false;
        [SerializeField]
        private ERearTestMode           m_rearCollisionsTestMode = ERearTestMode.Individual;



        [SerializeField]
        private bool                    m_makeSpawnTransformHorizontal = false;
        
        [SerializeField]
        [Tooltip("The duration the deployable stays active for")]
        private float                   m_lifetime = 0f;

        [Tooltip("Whether the deployable should spawn with its collision disabled. One can use GDActionChangeRigidbody to re-enable the collision afterwards.")]
        [SerializeField]
        private bool                    m_disableCollisions = false;

        [SerializeField]
        [Range(0f, 1f)]
        [Tooltip("How much of the object's velocity the deployable is spawned with. The value is a multiplier of the original velocity.")]
        private float                   m_inheritVelocity = 0.0f;

        [SerializeField]
        [Tooltip("Optional: The direction to use to give the deployable an initial velocity")]
        private GDDirection             m_spawnVelocityDirection = null;
        [Tooltip("Optional: The magnitude of the initial velocity, if Spawn Velocity Direction is set")]
        [SerializeField]
        private float                   m_spawnSpeed = 0.0f;

        [SerializeField]
        private bool                    m_destroyPhysicalsOnSpawn = false;
        
        [SerializeField]
        [Tooltip("The model node used to calculate the spawn location. If no model node is found matching the name, the object is spawned at the object centre. If multiple model nodes are found ,a depployable will be spawned for each.")]
        private string                  m_spawnPointModelNode = string.Empty;

        /// <summary>
        /// FixSpawnOrigin ignores obstacles closer than the sphere radius plus this distance; with
        /// the defaults that is 1 + 4 = 5 units.
        /// </summary>
        [SerializeField]
        private float                   m_rearMinDistance = 4f;
        [Tooltip("The size of the sphere used in the spherecast to test for obstacles/exclusion boxes when using an 'If Allowed' mode or when testing rear collisions")]
        [SerializeField]
        private float m_spawnTestSphereRadius = 1f;
        [SerializeField]
        [Tooltip("The length of the ray used when testing if the spawn is allowed")]
        private float m_spawnTestDepth = 50f;
        
        // Scratch data
        private List<ModelNode>             m_scratchModelNodesList = new List<ModelNode>(4);
        /// <summary>
        /// Shared by FixSpawnOrigin and CanSpawnAtPosition; each query stores at most 16 hits.
        /// </summary>
        private RaycastHit[]                m_raycastHit = new RaycastHit[16];
        /// <summary>
        /// Replaced in OnEnable by the prefab's category, which the exclusion-zone checks test
        /// against.
        /// </summary>
        private GDObjectCategory            m_category = GDObjectCategory.AbilityItem;
        /// <summary>
        /// The overlap test sees at most 8 colliders.
        /// </summary>
        private Collider[]                  m_overlapResults = new Collider[8];
        /// <summary>
        /// Name hashes of the deployables whose presence blocks this one from spawning, filled in
        /// OnEnable.
        /// </summary>
        private HashSet<int>                m_blockedByDeployables = new HashSet<int>();



        public GameObject               DeployablePrefab            { get { return m_deployablePrefab; } }

        public GDObjectSelectorAny      SpawnRelativeTo             { get { return m_spawnRelativeTo; } }
        public string                   SpawnPointModelNode         { get { return m_spawnPointModelNode; } }
        public ESpawnMode               SpawnMode                   { get { return m_spawnMode; } }
        public bool                     FaceCamera                  { get { return m_faceCamera; } }
        public bool                     TestRearCollisions          { get { return m_testRearCollisions; } }
        public ERearTestMode            RearCollisionsTestMode      { get { return m_rearCollisionsTestMode; } }
        
        public float                    SpawnTestSphereRadius       { get { return m_spawnTestSphereRadius; } }
        public float                    SpawnTestDepth              { get { return m_spawnTestDepth; } }
        public bool                     MakeSpawnTransformHorizontal { get { return m_makeSpawnTransformHorizontal; } }
        public float                    Lifetime                    { get { return m_lifetime; } }
        public bool                     DisableCollisions           { get { return m_disableCollisions; } }
        public float                    InheritVelocity             { get { return m_inheritVelocity; } }

        public GDDirection              SpawnVelocityDirection      { get { return m_spawnVelocityDirection; } }
        public float                    SpawnSpeed                  { get { return m_spawnSpeed; } }

        public bool                     DestroyPhysicalsOnSpawn     { get { return m_destroyPhysicalsOnSpawn; } }
        

        public override void Execute(ref GDContext context)
        {
            GDObject ownerActor = context.SelectObject(m_deployableOwner);

            // Nothing is spawned when there is no owner or the owner has no pool component.
            if (ownerActor != null)
            {
                GDDeployablePoolComponent pool = ownerActor.GetGameplayComponent<GDDeployablePoolComponent>();

                if (pool != null)
                {
                    pool.ActivateDeployable(this, ref context);
                }
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // The prefab must carry both GDObject and GDDeployableObject components, with a
            // deployable asset, because their results are used directly.
            GDObject obj = DeployablePrefab.GetComponent<GDObject>();
            m_category = obj.GetObjectCategory();

            GDDeployableObject deployableObj = DeployablePrefab.GetComponent<GDDeployableObject>();
            GDDeployable deployable = deployableObj.DeployableAsset;

            // A new set is built on each enable, so hashes from an earlier asset do not remain.
            m_blockedByDeployables = new HashSet<int>();
            int blockedByDeployablesCount = deployable.SpawningPreventedByDeployables.Length;
            for (int i = 0; i < blockedByDeployablesCount; ++i)
            {
                m_blockedByDeployables.Add(HashUtils.HashString(deployable.SpawningPreventedByDeployables[i].Name));
            }
        }

        /// <summary>
        /// The result is true as soon as any node of any selected object passes, and false for an
        /// empty selection.
        /// </summary>
        public bool CanSpawnDeployable(ref GDContext context, bool forceCheck = false)
        {
            List<GDObject> list = context.SelectObjects(m_spawnRelativeTo);
            bool allowed = false;

            for (int i = 0; i < list.Count; ++i)
            {
                GDObject go = list[i];

                go.GetModelNodes(SpawnPointModelNode, m_scratchModelNodesList);
                int nodesCount = m_scratchModelNodesList.Count;
                
                if (nodesCount > 0)
                {
                    Vector3 offset = Vector3.zero;

                    if (TestRearCollisions && RearCollisionsTestMode == ERearTestMode.Group)
                    {
                        // e.g. nodes at (0,0,2) and (0,0,4) average to (0,0,3). If FixSpawnOrigin
                        // pulls that point back to (0,0,1), the offset (0,0,-2) moves the nodes to
                        // (0,0,0) and (0,0,2).
                        Vector3 avg = Vector3.zero;
                        for (int j = 0; j < nodesCount; ++j)
                        {
                            avg += m_scratchModelNodesList[j].Transform.position;
                        }
                        avg /= nodesCount;

                        offset = FixSpawnOrigin(go.CachedCentre, avg) - avg;
                    }

                    for (int j = 0; j < nodesCount; ++j)
                    {
                        Transform t = m_scratchModelNodesList[j].Transform;
                        // Passing the offset position with forceCheck. In Individual mode the
                        // overload may pull it back again on its own.
                        if (CanSpawnDeployable(go.CachedCentre, t.position + offset, forceCheck))
                        {
                            allowed = true;
                            break;
                        }
                    }

                    // Leaves the object loop too, since one passing node is enough.
                    if (allowed)
                        break;
                }
                else
                {
                    // With no matching node, the object's cached position is tested, with its
                    // cached centre as the origin.
                    if (CanSpawnDeployable(go.CachedCentre, go.CachedPosition, forceCheck))
                    {
                        allowed = true;
                        break;
                    }
                }
            }

            // Runs after any early break, so the list is always released.
            context.ReleaseSelectedObjects(list);

            return allowed;
        }

        /// <summary>
        /// Casts a ray from rayStart toward rayEnd over their distance plus the sphere radius. It
        /// returns rayEnd when there is no hit, when GetClosestIndexCustom returns -1, or when the
        /// chosen hit lies within radius plus m_rearMinDistance of the start. Otherwise it returns
        /// the point one radius short of the hit. With the start at the origin, the end at
        /// (0,0,20), radius 1 and minimum 4, a hit at 12 gives (0,0,11), a hit at 20.5 gives
        /// (0,0,19.5), and a hit at 3 gives (0,0,20).
        /// </summary>
        public Vector3 FixSpawnOrigin(Vector3 rayStart, Vector3 rayEnd)
        {
            Vector3 dir = rayEnd - rayStart;
            float magnitude = dir.magnitude;
            Vector3 normalised = dir / magnitude;

            int hitCount = Physics.RaycastNonAlloc(rayStart, normalised, m_raycastHit, (magnitude + SpawnTestSphereRadius), GDConstants.SpawnDeployableCollisionMask, QueryTriggerInteraction.Ignore);
            if (hitCount > 0)
            {
                int closestIndex = m_raycastHit.GetClosestIndexCustom(hitCount, m_blockedByDeployables);
                if (closestIndex == -1)
                {
                    return rayEnd;
                }

                if (m_raycastHit[closestIndex].distance < (SpawnTestSphereRadius + m_rearMinDistance))
                {
                    return rayEnd;
                }

                return rayStart + normalised * (m_raycastHit[closestIndex].distance - SpawnTestSphereRadius);
            }
            return rayEnd;
        }

        public bool CanSpawnAtPosition(Vector3 position, Vector3 originPosition, out Vector3 groundPosition)
        {
            groundPosition = Vector3.zero;
            // The ray starts 10 units above the position and runs SpawnTestDepth below it, on
            // layer 0 only, and includes triggers so that exclusion zones are reported.
            int hitCount = Physics.RaycastNonAlloc(position + Vector3.up * 10.0f, Vector3.down, m_raycastHit, SpawnTestDepth + 10f, 1, QueryTriggerInteraction.Collide);
            if (hitCount > 0)
            {
                // The closest solid hit counts as the ground. With none, terrainDistance stays 0
                // and every trigger hit is examined.
                int closestIndex = m_raycastHit.GetClosestNonTriggerIndex(hitCount);
                float terrainDistance = 0f;
                if (closestIndex >= 0)
                {
                    terrainDistance = m_raycastHit[closestIndex].distance;
                }

                for (int i = 0; i < hitCount; ++i)
                {
                    // Only trigger hits in front of the ground are checked; solid hits and
                    // triggers at or beyond the ground are skipped.
                    if (!m_raycastHit[i].collider.isTrigger || (closestIndex >= 0 && m_raycastHit[i].distance >= terrainDistance))
                    {
                        continue;
                    }

                    GDObject collisionObj = m_raycastHit[i].collider.GetGDObject();
                    if (collisionObj != null)
                    {
                        GDDestroyObjectComponent destroy = collisionObj as GDDestroyObjectComponent;
                        if (destroy != null)
                        {
                            // In ground mode any destroy-object trigger above the ground blocks
                            // the spawn. In other modes only those that are exclusion zones for
                            // this category block it.
                            if (destroy.IsExclusionZoneFor(m_category) || m_spawnMode == ESpawnMode.OnTheGroundIfAllowed)
                            {
                                return false;
                            }
                        }
                    }
                }

                // Ground mode needs a solid hit; its point is reported through groundPosition and
                // tested for obstacles there. Other modes test the original position.
                if (m_spawnMode == ESpawnMode.OnTheGroundIfAllowed)
                {
                    if (closestIndex >= 0)
                    {
                        groundPosition = m_raycastHit[closestIndex].point;
                        return !IntersectsWithObstacles(groundPosition, originPosition);
                    }

                    return false;
                }
                else
                {
                    return !IntersectsWithObstacles(position, originPosition);
                }
            }

            // Reached only when the ray hit nothing at all, so ground mode fails for lack of
            // ground.
            if(m_spawnMode == ESpawnMode.OnTheGroundIfAllowed)
            {
                return false;
            }

            return !IntersectsWithObstacles(position, originPosition);
        }


        /// <summary>
        /// Returns whether one position passes the mode's test. With Individual rear testing, the
        /// position is first pulled back from the origin. In ground mode it moves to the ground
        /// point, but only the bool leaves this method.
        /// </summary>
        public bool CanSpawnDeployable(Vector3 originPosition, Vector3 position, bool forceCheck)
        {
            if (TestRearCollisions && RearCollisionsTestMode == ERearTestMode.Individual)
            {
                position = FixSpawnOrigin(originPosition, position);
            }

            bool failed = false;

            switch(m_spawnMode)
            {
                case ESpawnMode.AtLocation:
                    {
                        Vector3 spawnOnGroundPosition;
                        // Without forceCheck these modes always pass.
                        if (forceCheck && !CanSpawnAtPosition(position, originPosition, out spawnOnGroundPosition))
                        {
                            failed = true;
                        }
                        break;
                    }

                case ESpawnMode.CurrentTransform:
                    {
                        Vector3 spawnOnGroundPosition;
                        if (forceCheck && !CanSpawnAtPosition(position, originPosition, out spawnOnGroundPosition))
                        {
                            failed = true;
                        }
                        break;
                    }

                case ESpawnMode.AtLocationIfAllowed:
                    {
                        Vector3 spawnOnGroundPosition;
                        if (!CanSpawnAtPosition(position, originPosition, out spawnOnGroundPosition))
                        {
                            failed = true;
                        }
                        break;
                    }

                case ESpawnMode.OnTheGroundIfAllowed:
                    {
                        Vector3 spawnOnGroundPosition;
                        if(CanSpawnAtPosition(position, originPosition, out spawnOnGroundPosition))
                        {
                            position = spawnOnGroundPosition;
                        }
                        else
                        {
                            failed = true;
                        }
                        break;
                    }
            }

            return !failed;            
        }

        /// <summary>
        /// Collects colliders within the sphere radius. An exclusion zone for this category blocks
        /// the spawn, and so does a deployable whose name hash is in the blocking set; other
        /// deployables and other triggers are ignored. Each remaining solid collider is raycast
        /// from the origin along three rays aimed at the position, offset sideways by 0.9 radius. A
        /// hit whose normal.y is below 0.7, steeper than about 45.6 degrees, blocks the spawn;
        /// flatter hits are treated as ground.
        /// </summary>
        private bool IntersectsWithObstacles(Vector3 position, Vector3 originPosition)
        {
            int hitCount = Physics.OverlapSphereNonAlloc(position, SpawnTestSphereRadius, m_overlapResults, GDConstants.SpawnDeployableCollisionMask, QueryTriggerInteraction.Collide);

            for (int i = 0; i < hitCount; ++i)
            {
                Collider hitCollider = m_overlapResults[i];
                GDObject hitObject = hitCollider.GetGDObject();
                GDDestroyObjectComponent destroy = hitObject as GDDestroyObjectComponent;
                if (destroy != null && destroy.IsExclusionZoneFor(m_category))
                {
                    return true;
                }

                GDDeployableObject deployable = hitObject as GDDeployableObject;
                if (deployable != null)
                {
                    if (m_blockedByDeployables.Contains(deployable.DeployableAsset.NameHash))
                    {
                        return true;
                    }
                }
                else if (!hitCollider.isTrigger)
                {
                    RaycastHit hit;

                    Vector3 directionToNode = position - originPosition;
                    // Horizontal direction only; e.g. origin (0,0,0) and position (0,1,4) give
                    // (0,0,1), and radius 1 gives a first offset of (0,0,0.9), so the first ray
                    // aims at (0,1,4.9).
                    Vector3 projectedDirectionToNode = Vector3.Normalize(new Vector3(directionToNode.x, 0f, directionToNode.z));
                    
                    Vector3 sideOffsetPosition = projectedDirectionToNode * (SpawnTestSphereRadius * 0.9f);
                    Vector3 dir = directionToNode + sideOffsetPosition;
                    float magnitude = dir.magnitude;
                    // Skips a ray of zero length, which has no direction.
                    if (magnitude > Mathf.Epsilon)
                    {
                        // Collider.Raycast tests only this collider, and only up to the offset
                        // point.
                        if (hitCollider.Raycast(new Ray(originPosition, dir / magnitude), out hit, magnitude))
                        {
                            if (hit.normal.y < 0.7f)
                            {
                                return true;
                            }
                        }
                    }
                    
                    //side not in the direction of the node
                    sideOffsetPosition = new Vector3(-sideOffsetPosition.z, 0f, sideOffsetPosition.x);
                    dir = directionToNode + sideOffsetPosition;
                    magnitude = dir.magnitude;
                    if (magnitude > Mathf.Epsilon)
                    {
                        if (hitCollider.Raycast(new Ray(originPosition, dir / magnitude), out hit, magnitude))
                        {
                            if (hit.normal.y < 0.7f)
                            {
                                return true;
                            }
                        }
                    }

                    //other side of the projected direction                            
                    dir = directionToNode - sideOffsetPosition;
                    magnitude = dir.magnitude;
                    if (magnitude > Mathf.Epsilon)
                    {
                        if (hitCollider.Raycast(new Ray(originPosition, dir / magnitude), out hit, magnitude))
                        {
                            if (hit.normal.y < 0.7f)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

    }
}
