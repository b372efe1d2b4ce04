/*
 * Drops deployables from above, spawning the m_spawnDeployableAction definition through the Self
 * object's GDDeployablePoolComponent. Execute picks targets by m_acquireTargetMode.
 * SpawnMissileForTarget drops one deployable above a target and aims it where the target will be
 * after a sampled fall time. SpawnRandomMissiles scatters extra drops around Self to fill the
 * count up to m_maxNbTargets. Both helpers change the context's CurrentTarget while spawning and
 * restore it afterwards.
 */
using System.Collections.Generic;
using Gameplay;
using UnityEngine;

namespace GameDesign
{
    using System;
    using Engine;

    public class GDActionAirStrike: GDAction
    {
        /// <summary>
        /// The mode used to determine the targets of the air strike
        /// </summary>
        public enum EAcquireTargetMode
        {
            /// <summary>
            /// Every vehicle that is closer that the search radius and passes the target filter is a target.
            /// </summary>
            SearchRadius,

            /// <summary>
            /// Every vehicle with a particular state active is a target.
            /// </summary>
            VehiclesWithStateActive,

            /// <summary>
            /// The target of the air strike is the GDObject currently under consideration (Context.CurrentTarget).
            /// </summary>
            CurrentTarget,
        }

        //Private editable variables
        #region SerialisedVariables
        [SerializeField]
        private EAcquireTargetMode m_acquireTargetMode;

        /// <summary>
        /// Used only in SearchRadius mode, where it is passed to GDObjectFinder.
        /// </summary>
        [SerializeField] private GDObjectFilter m_targetFilter;

        /// <summary>
        /// Read only in VehiclesWithStateActive mode.
        /// </summary>
        [SerializeField]
        private GDState m_state;

        /// <summary>
        /// Height above the impact point at which each deployable is spawned.
        /// </summary>
        [SerializeField]
        private float m_spawnAltitude = 100f;

        /// <summary>
        /// Sampled again for every deployable, so drops in one strike can take different times and
        /// speeds to land.
        /// </summary>
        [SerializeField]
        private GDRandomFloat m_timeToFall = new GDRandomFloat(0.8f,1.5f);

        /// <summary>
        /// Number of drops that the radius and state modes aim for; any shortfall is filled with
        /// random drops. CurrentTarget mode ignores it.
        /// </summary>
        [SerializeField]
        private int m_maxNbTargets = 3;
        
        /// <summary>
        /// Random drops are offset between m_minRadius and m_searchRadius from Self's projected
        /// position.
        /// </summary>
        [SerializeField,Tooltip("The minimum radius when launching random air strikes")]
        private float m_minRadius = 10f;

        /// <summary>
        /// Radius of the sphere around Self's centre that is searched for targets; it is also the
        /// outer bound for random drop offsets.
        /// </summary>
        [SerializeField]
        private float m_searchRadius = 50f;

        [SerializeField] private GDActionSpawnDeployable m_spawnDeployableAction;

        #endregion

        //Private variables
        #region PrivateVariables
        private GDShape                m_shape;
        #endregion

        public float SpawnAltitude { get { return m_spawnAltitude; } }
        /// <summary>
        /// Each read samples m_timeToFall again, so two reads can return different values.
        /// </summary>
        public float TimeToFall { get { return m_timeToFall.GetValue(); } }
        public int MaxNbTargets { get { return m_maxNbTargets; } }
        public float MinRadius { get { return m_minRadius; } }
        public float SearchRadius { get { return m_searchRadius; } }
        public GDObjectFilter TargetFilter { get { return m_targetFilter; } }
        public GDActionSpawnDeployable SpawnDeployableAction { get { return m_spawnDeployableAction; } }

        public override void OnAfterDeserialize()
        {
            // The shape's type is fixed here; Execute only sets its position and radius before
            // each search.
            m_shape.Type = GDShapeType.Sphere;
        }


        public override void Execute(ref GDContext context)
        {
            switch (m_acquireTargetMode)
            {
                case EAcquireTargetMode.SearchRadius:
                    {
                        m_shape.Position = context.Self.CachedCentre;
                        m_shape.Radius = m_searchRadius;

                        // The list comes from GDModule and is handed back to it at the end of this
                        // case, after all spawning.
                        List<GDObject> potentialTargets = GDModule.Instance().AcquireGDObjectList(m_maxNbTargets);

                        // Get all the targets within range
                        GDObjectFinder.FindObjectsInShape(potentialTargets, m_shape, GDObjectType.Vehicle, m_targetFilter, context.Self);

                        // Determine how many actual targets we have
                        int nbSpawnedMissiles = Math.Min(potentialTargets.Count, m_maxNbTargets);

                        for (int i = 0; i < nbSpawnedMissiles; ++i)
                        {
                            SpawnMissileForTarget(potentialTargets[i],ref context);
                        }

                        // Example: with m_maxNbTargets 3 and one vehicle in range, there is one
                        // aimed drop and two random ones. With five in range, the first three in
                        // the list are aimed at and none are random.
                        if (nbSpawnedMissiles < m_maxNbTargets)
                        {
                            SpawnRandomMissiles(m_maxNbTargets- nbSpawnedMissiles, ref context);
                        }
                        GDModule.Instance().ReleaseGDObjectList(potentialTargets);
                        break;
                    }

                // Every vehicle with m_state active gets a drop, with no cap at m_maxNbTargets. If
                // more vehicles qualify than the maximum, nbSpawnedMissiles exceeds it and no
                // random drops follow.
                case EAcquireTargetMode.VehiclesWithStateActive:
                    {
                        VehicleSystem vehicleSystem                     = VehicleSystem.Instance();
                        int vehicleCount                                = vehicleSystem.GetVehicleCount();

                        int nbSpawnedMissiles                           = 0;

                        for (int vehicleIndex = 0; vehicleIndex < vehicleCount; ++vehicleIndex)
                        {
                            GDObject vehicle                            = vehicleSystem.GetVehicle(vehicleIndex);
                            GDStatesComponent vehicleStates             = vehicle.GetGameplayComponent<GDStatesComponent>();

                            if (vehicleStates.IsStateActive(m_state))
                            {
                                ++nbSpawnedMissiles;
                                SpawnMissileForTarget(vehicle, ref context);
                            }
                        }

                        if(nbSpawnedMissiles < m_maxNbTargets)
                        {
                            SpawnRandomMissiles(m_maxNbTargets - nbSpawnedMissiles, ref context);
                        }
                        break;
                    }

                // Exactly one drop at the context's current target, with no random fill.
                case EAcquireTargetMode.CurrentTarget:
                    {
                        SpawnMissileForTarget(context.CurrentTarget, ref context);
                        break;
                    }
            }
        }

        private void SpawnMissileForTarget(GDObject target, ref GDContext context)
        {
            // ActivateDeployable runs with CurrentTarget set to this target; the caller's target
            // is restored after the spawn.
            GDObject originalTarget                         = context.CurrentTarget;
            context.CurrentTarget                           = target;

            float timeToFall                                = m_timeToFall.GetValue();
            Vector3 impactPosition                          = target.CachedCentre;
            Vector3 impactVelocity                          = target.GetVelocity();
            // The aim point leads a moving target: its current centre plus its velocity times the
            // fall time.
            Vector3 projectedImpactPosition                 = impactPosition + impactVelocity * timeToFall;
            // The spawn point is straight above the current centre, not the projected one, so a
            // moving target makes the path slant.
            Vector3 spawnPosition                           = impactPosition + Vector3.up * m_spawnAltitude;
            Vector3 missileDirection                        = projectedImpactPosition - spawnPosition;
            float distance                                  = Vector3.Magnitude(missileDirection);
            Vector3 missileDirectionUnit                    = missileDirection / distance;
            // Speed is distance divided by fall time, so the deployable covers the path in
            // timeToFall. Example: a stationary target with altitude 100 and fall time 1 gives a
            // straight-down speed of 100. A target moving 10 along x gives direction (10, -100,
            // 0), with distance and speed both about 100.5.
            Vector3 missileVelocity                         = missileDirectionUnit * (distance / timeToFall);
            Quaternion missileOrientation                   = Quaternion.LookRotation(missileDirectionUnit);

            GDDeployablePoolComponent deployablePool        = context.Self.GetGameplayComponent<GDDeployablePoolComponent>();

            deployablePool.ActivateDeployable(m_spawnDeployableAction, Vector3.zero, spawnPosition, missileOrientation, missileVelocity, ref context);

            context.CurrentTarget                           = originalTarget;
        }

        private void SpawnRandomMissiles(int nbMissiles, ref GDContext context)
        {
            GDObject originalTarget                         = context.CurrentTarget;
            // Random drops have no target, so CurrentTarget is null while they spawn.
            context.CurrentTarget                           = null;

            Vector3 centre                                  = context.Self.CachedCentre;
            Vector3 velocity                                = context.Self.GetVelocity();
            // Every random drop starts from this one point above Self's current centre before its
            // own offset is added.
            Vector3 spawnPosition                           = centre + Vector3.up * m_spawnAltitude;
            GDDeployablePoolComponent deployablePool        = context.Self.GetGameplayComponent<GDDeployablePoolComponent>();

            for (int i = 0; i < nbMissiles; ++i)
            {
                float timeToFall                            = m_timeToFall.GetValue();
                // Each drop samples its own fall time, so its aim point along Self's velocity
                // differs from the others.
                Vector3 projectedImpactPosition             = centre + velocity * timeToFall;
                Vector3 missileDirection                    = projectedImpactPosition - spawnPosition;
                float distance                              = Vector3.Magnitude(missileDirection);
                Vector3 missileDirectionUnit                = missileDirection / distance;
                Vector3 missileVelocity                     = missileDirectionUnit * (distance / timeToFall);
                Quaternion missileOrientation               = Quaternion.LookRotation(missileDirectionUnit);

                // The float overload of Random.Range includes both ends, so the offset length
                // falls between m_minRadius and m_searchRadius.
                float radius                                = UnityEngine.Random.Range(m_minRadius, m_searchRadius);
                float angle                                 = UnityEngine.Random.Range(0f, 360f);
                Vector3 dropOffset                          = VectorUtils.CreateUnitVectorInZXPlane(angle) * radius;

                // Only the spawn point is offset and the velocity is unchanged, so the whole path
                // shifts sideways. The drop lands about dropOffset away from Self's projected
                // position.
                deployablePool.ActivateDeployable(          m_spawnDeployableAction, Vector3.zero, spawnPosition + dropOffset, missileOrientation, missileVelocity, ref context);
            }
            context.CurrentTarget = originalTarget;

        }
    }
}
