/*
 * Checks deployables spawned by GDActionSpawnDeployable from a car's "Rear" model node. It covers
 * pool reuse and lifecycle actions, the placement checks that move or refuse a spawn, air strikes,
 * ribbons and the deployable-type filter. The constructor builds a shared scene, and each test
 * adds its own actions on top of it. SpawnFromCar moves the car, runs an action in the car's
 * context and finds the result by comparing the player's owned deployables before and after the
 * run. Counting actions record how often each lifecycle list of the mine or missile asset ran.
 */
using System.Collections.Generic;
using System.Linq;
using GameDesign;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDDeployableTests : GameDesignTest
    {
        /// <summary>
        /// Carries the deployable pool component; spawns made from its car are read back from this
        /// player's owned objects.
        /// </summary>
        private readonly GDEntrantObject m_player;
        /// <summary>
        /// Owner of the enemy cars; no pool is added to it.
        /// </summary>
        private readonly GDEntrantObject m_rival;
        private readonly GDObject m_car;
        /// <summary>
        /// Each counter records the runs of one action list on the mine or missile asset; tests
        /// read the target of the latest run through Last.
        /// </summary>
        private readonly CountingAction m_spawned = Counter();
        private readonly CountingAction m_activated = Counter();
        private readonly CountingAction m_ticked = Counter();
        private readonly CountingAction m_expired = Counter();
        private readonly CountingAction m_hit = Counter();
        /// <summary>
        /// Kept so the type filter test compares against the same asset instance that the mine
        /// prefab carries.
        /// </summary>
        private readonly GDDeployable m_mineAsset;
        private readonly GameObject m_mine;
        private readonly GameObject m_missile;

        /// <summary>
        /// A 100 x 100 ground; the player's pool; its car's "Rear" node 8 behind it; mines and missiles.
        /// </summary>
        public GDDeployableTests()
        {
            // Its top face is at y 0, spanning x and z from -50 to 50, so a Rear node past z 50
            // has no ground under it.
            Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            m_rival = Spawn<GDEntrantObject>("Rival", 0, Vector3.zero);
            m_player.gameObject.AddComponent<GDDeployablePoolComponent>();
            // The car sits at y 1 with its Rear node at local z -8, so a spawn from a car at (x,
            // 1, z) starts near (x, 1, z - 8).
            m_car = Car("Car", new Vector3(0, 1, 0), m_player, Vector3.zero);
            // The prevent list names "Mine", so a live mine refuses another mine at its spot; that
            // name matches the one Deployable gives the asset.
            m_mineAsset = Deployable<GDDeployable>("Mine", "m_activationDuration", 0.1f, "m_deactivationDuration", 0.1f,
                "m_onSpawn", Actions(m_spawned), "m_onActivate", Actions(m_activated), "m_onTick", Actions(m_ticked), "m_onExpire", Actions(m_expired),
                "m_spawningPreventedByDeployables", new GDDeployableReferenceNameArray(1) { [0] = new GDDeployableReferenceName("Mine") });
            m_mine = Prefab<GDDeployableObject>(m_mineAsset);
            m_missile = Prefab<GDDeployableObject>(Deployable<GDDeployable>("Missile", "m_onCollision", Actions(m_hit)));
            // Only the missile gets a Rigidbody, so it can move at the velocity an air strike
            // gives it and collide with the rival car.
            m_missile.AddComponent<Rigidbody>();
        }

        /// <summary>
        /// Builds an axis-aligned box collider; trigger boxes serve as zones, and solid ones as
        /// ground and walls.
        /// </summary>
        private static GameObject Box(string name, Vector3 position, Vector3 size, bool isTrigger = false)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = isTrigger;
            return go;
        }

        /// <summary>
        /// Spawns an owned vehicle with a unit sphere collider and the given Rigidbody velocity,
        /// plus an empty child "Rear" carrying ModelNode, which SpawnAction names as its spawn
        /// point.
        /// </summary>
        private static GDObject Car(string name, Vector3 position, GDEntrantObject owner, Vector3 velocity)
        {
            return Spawn(name, GDObjectType.Vehicle, position, owner, 0, go =>
            {
                go.layer = 9;
                go.AddComponent<Rigidbody>().velocity = velocity;
                go.AddComponent<SphereCollider>().radius = 1.0f;
                GameObject rear = new GameObject("Rear");
                rear.transform.SetParent(go.transform, false);
                rear.transform.localPosition = new Vector3(0, 0, -8);
                rear.AddComponent<ModelNode>();
            });
        }

        /// <summary>
        /// The name is set before OnEnable, as a loaded asset would already have it.
        /// </summary>
        private static T Deployable<T>(string name, params object[] fields) where T : GDDeployable
        {
            T asset = Asset<T>(fields);
            asset.name = name;
            asset.OnEnable();
            return asset;
        }

        /// <summary>
        /// Built inactive so the component's fields are set before it wakes; the 0.5 radius sphere
        /// is the collider that the placement checks see.
        /// </summary>
        private static GameObject Prefab<T>(GDDeployable asset) where T : GDDeployableObject
        {
            GameObject go = Inactive(asset.name);
            go.layer = 8;
            go.AddComponent<SphereCollider>().radius = 0.5f;
            Set(go.AddComponent<T>(), "m_objectType", GDObjectType.Deployable, "m_objectCategory", GDObjectCategory.AbilityItem, "m_deployableAsset", asset);
            return go;
        }

        /// <summary>
        /// A spawn from the car's Rear node, enabled as a loaded asset is.
        /// </summary>
        private static GDActionSpawnDeployable SpawnAction(GameObject prefab, GDActionSpawnDeployable.ESpawnMode mode, params object[] fields)
        {
            // Extra fields go through a second Set, so a test can add a lifetime or rear checks on
            // top of the shared prefab, mode and node.
            GDActionSpawnDeployable action = Set(Asset<GDActionSpawnDeployable>("m_deployablePrefab", prefab, "m_spawnMode", mode, "m_spawnPointModelNode", "Rear"), fields);
            action.OnEnable();
            return action;
        }

        /// <summary>
        /// Keeps the owned objects in their list order, which SpawnFromCar relies on to find the
        /// newest.
        /// </summary>
        private List<GDDeployableObject> Deployed()
        {
            return m_player.Context.OwnedObjects.OfType<GDDeployableObject>().ToList();
        }

        /// <summary>
        /// Runs the action for the car at that place; the deployable it spawned, or null.
        /// </summary>
        private GDDeployableObject SpawnFromCar(GDActionSpawnDeployable action, Vector3 carPosition)
        {
            m_car.Position = carPosition;
            // Taken before the run because a reused pooled object can leave the count unchanged,
            // so the last entry is compared as well; if neither changes, nothing spawned and null
            // is returned.
            GDDeployableObject newest = Deployed().LastOrDefault();
            int count = Deployed().Count;
            GDContext context = m_car.Context;
            // Execute takes the spawn point from the context's current object.
            context.CurrentObject = m_car;
            action.Execute(ref context);
            List<GDDeployableObject> deployed = Deployed();
            return deployed.Count > count || deployed.LastOrDefault() != newest ? deployed.Last() : null;
        }

        [Fact]
        public void TheOwnersPoolSpawnsDeployablesThatExpireAndAreRecycled()
        {
            // Lifetime of 0.5 s on top of the mine's 0.1 s activation.
            GDActionSpawnDeployable drop = SpawnAction(m_mine, GDActionSpawnDeployable.ESpawnMode.OnTheGroundIfAllowed, "m_lifetime", 0.5f);
            // Two slots are enough to show reuse after expiry, and taking back a live mine once
            // both are out.
            SetField(m_player.GetGameplayComponent<GDDeployablePoolComponent>(), "m_poolSize", 2);

            GDDeployableObject mine = SpawnFromCar(drop, new Vector3(0, 1, 0));

            // The Rear node at (0, 1, -8) is snapped down to the ground top at y 0.
            AssertNear(new Vector3(0, 0, -8), mine.transform.position);
            // Spawn actions run at once, but activation waits for the 0.1 s activation duration.
            Assert.Equal(new[] { 1, 0 }, new[] { m_spawned.Count, m_activated.Count });
            RunFrames(10);
            Assert.Equal(1, m_activated.Count);

            RunFrames(30);
            // A range, because the tick count across the lifetime depends on where the frame steps
            // fall.
            Assert.InRange(m_ticked.Count, 4, 5);
            Assert.Equal(1, m_expired.Count);
            RunFrames(10);
            // The extra frames cover the deactivation duration before the object is hidden.
            Assert.False(mine.gameObject.activeSelf);

            // The expired mine is back in the pool and inactive, so it neither blocks the spawn
            // nor needs a new object.
            Assert.Same(mine, SpawnFromCar(drop, new Vector3(0, 1, 0)));
            // The first mine is live, so the second slot gets a new object; at x 20 both are out
            // and the pool takes back the older one.
            Assert.NotSame(mine, SpawnFromCar(drop, new Vector3(10, 1, 0)));
            Assert.Same(mine, SpawnFromCar(drop, new Vector3(20, 1, 0)));
        }

        [Fact]
        public void AirStrikeLeadsMovingTargetsAndDropsSpareMissilesInARing()
        {
            // Seeds the random ring placement of the spare missiles so every run places them the
            // same way.
            Random.InitState(7);
            // The only enemy, moving along z at 20 units per second; the player's own car fails
            // the Enemy filter.
            GDObject rivalCar = Car("RivalCar", new Vector3(10, 1, 0), m_rival, new Vector3(0, 0, 20));
            GDActionAirStrike strike = Asset<GDActionAirStrike>("m_spawnDeployableAction", SpawnAction(m_missile, GDActionSpawnDeployable.ESpawnMode.AtLocation),
                "m_timeToFall", new GDRandomFloat(1, 1), "m_targetFilter", Asset<GDObjectFilterType>("m_keepRelation", GDObjectRelationship.Enemy));
            strike.OnAfterDeserialize();
            GDContext context = m_player.Context;

            strike.Execute(ref context);

            List<GDDeployableObject> missiles = Deployed();
            Assert.Equal(3, missiles.Count);
            // Dropped 100 above the target's position at the moment of the strike.
            GDDeployableObject aimed = missiles.Single(missile => missile.transform.position == new Vector3(10, 101, 0));
            // Falling 100 in the 1 s time to fall gives -100 in y, and the target's 20 units per
            // second along z is led by adding it.
            Assert.True((aimed.GetVelocity() - new Vector3(0, -100, 20)).magnitude < 1e-3f);
            // The two spare missiles start at height 100, at a horizontal distance between 10 and
            // 50 from the origin.
            Assert.All(missiles.Where(missile => missile != aimed), missile =>
            {
                Vector3 position = missile.transform.position;
                float radius = new Vector3(position.x, 0, position.z).magnitude;
                Assert.True(position.y == 100 && radius >= 10 && radius <= 50, "dropped at " + position);
            });

            // Enough frames for the aimed missile to reach the moving car.
            RunFrames(70);
            Assert.Same(rivalCar, m_hit.Last.CurrentTarget);
        }

        [Fact]
        public void SpawnChecksPlaceOrRefuseTheDeployable()
        {
            GDActionSpawnDeployable onTheGround = SpawnAction(m_mine, GDActionSpawnDeployable.ESpawnMode.OnTheGroundIfAllowed);
            GDActionSpawnDeployable ifAllowed = SpawnAction(m_mine, GDActionSpawnDeployable.ESpawnMode.AtLocationIfAllowed);
            SetField(m_player.GetGameplayComponent<GDDeployablePoolComponent>(), "m_poolSize", 8);

            // Ground snap.
            Assert.Null(SpawnFromCar(onTheGround, new Vector3(0, 1, 60)));
            AssertNear(new Vector3(0, 1, 52), SpawnFromCar(ifAllowed, new Vector3(0, 1, 60)).transform.position);

            // Rear pull-back.
            Box("Wall", new Vector3(20, 1, -7), new Vector3(4, 4, 2));
            AssertNear(new Vector3(20, 1, -5), SpawnFromCar(SpawnAction(m_mine, GDActionSpawnDeployable.ESpawnMode.AtLocation, "m_testRearCollisions", true), new Vector3(20, 1, 0)).transform.position);

            // Exclusion zone.
            GDDestroyObjectComponent zone = Box("Zone", new Vector3(-20, 1, -8), new Vector3(4, 4, 4), true).AddComponent<GDDestroyObjectComponent>();
            SetField(zone, "m_excludedCategories", GDObjectCategory.Hazard);
            Assert.Null(SpawnFromCar(onTheGround, new Vector3(-20, 1, 0)));
            Assert.NotNull(SpawnFromCar(ifAllowed, new Vector3(-20, 1, 0)));

            // Blocking deployables.
            Assert.NotNull(SpawnFromCar(SpawnAction(m_missile, GDActionSpawnDeployable.ESpawnMode.AtLocation), new Vector3(-40, 1, 0)));
            Assert.NotNull(SpawnFromCar(ifAllowed, new Vector3(-40, 1, 0)));
            Assert.Null(SpawnFromCar(ifAllowed, new Vector3(-40, 1, 0)));

            // Steep obstacle.
            Box("Cliff", new Vector3(40, 1, -9.5f), new Vector3(4, 4, 2));
            Assert.Null(SpawnFromCar(ifAllowed, new Vector3(40, 1, 0)));
        }

        [Fact]
        public void RibbonLaysTriggerSegmentsBehindItsCarThenDetaches()
        {
            CountingAction detached = Counter();
            CountingAction crossed = Counter();
            // Three segments of length 5; the detached and crossed counters listen on the ribbon
            // asset.
            GameObject ribbonPrefab = Prefab<GDDeployableRibbonObject>(Deployable<GDDeployableRibbon>("Ribbon", "m_maxSegmentCount", 3, "m_segmentLength", 5f,
                "m_onRibbonDetached", Actions(detached), "m_onEnterTrigger", Actions(crossed)));
            GDDeployableRibbonObject ribbon = (GDDeployableRibbonObject)SpawnFromCar(SpawnAction(ribbonPrefab, GDActionSpawnDeployable.ESpawnMode.AtLocation), new Vector3(0, 1, 0));
            // Driving at 10 units per second along z lays segments behind the car, from its Rear
            // node.
            m_car.GetRigidBody().velocity = new Vector3(0, 0, 10);

            RunFrames(45);
            RunFrames(75);
            // Once three segments are filled, the ribbon detaches from the car, and only once.
            Assert.Equal(1, detached.Count);
            BoxCollider[] segments = ribbon.GetComponentsInChildren<BoxCollider>();
            Assert.Equal(3, segments.Length);
            // Segments are thin trigger boxes, 0.1 across and 5 in both height and length.
            Assert.All(segments, segment => Assert.True(segment.isTrigger && segment.size == new Vector3(0.1f, 5, 5)));
            AssertNear(new Vector3(0, 3.5f, -5.5f), segments[0].transform.position);

            // Starts 3 to the side of the first segment and drives across it along -x, entering
            // the trigger.
            GDObject rivalCar = Car("RivalCar", new Vector3(3, 1, -5.5f), m_rival, new Vector3(-10, 0, 0));
            RunFrames(40);
            Assert.Same(rivalCar, crossed.Last.CurrentTarget);
        }

        [Fact]
        public void DeployableTypeFilterKeepsDeployablesOfItsAsset()
        {
            // Both are spawned for the same owner, so only their asset tells them apart.
            GDDeployableObject mine = SpawnFromCar(SpawnAction(m_mine, GDActionSpawnDeployable.ESpawnMode.AtLocation), new Vector3(0, 1, 0));
            GDDeployableObject missile = SpawnFromCar(SpawnAction(m_missile, GDActionSpawnDeployable.ESpawnMode.AtLocation), new Vector3(0, 1, 0));
            GDObjectFilterDeployableType filter = Asset<GDObjectFilterDeployableType>("m_type", m_mineAsset);

            Assert.True(filter.TestObject(mine, m_car));
            Assert.False(filter.TestObject(missile, m_car));
        }
    }
}
