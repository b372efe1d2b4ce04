/*
 * Tests for a projectile pool that emits shots, steps them each frame, and reports hits, bounces,
 * expiry and boomerang returns to an event receiver. Each test mounts a Receiver on the player's
 * car. The Receiver drives the pool from Unity's Update and LateUpdate, so shots only move while
 * RunFrames advances frames. It also logs every callback as a line of text. The tests then check
 * live shots through the pool's enumerator, and check the log plus the last reported position
 * against positions traced by hand at 60 steps per second.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameDesign;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDProjectileTests : GameDesignTest
    {
        /// <summary>
        /// Stands in for the weapon. It owns the pool under test, receives its callbacks, and ticks
        /// it from Unity's frame loop.
        /// </summary>
        private class Receiver : MonoBehaviour, IGDProjectileEventReceiver
        {
            public readonly List<string> Events = new List<string>();
            public GDProjectilePool Pool;
            public Vector3 LastPosition;

            /// <summary>
            /// The pool only advances when Unity calls this, so a shot emitted between RunFrames
            /// calls stays put until the next frame.
            /// </summary>
            void Update()
            {
                Pool.Update();
            }

            void LateUpdate()
            {
                Pool.LateUpdate();
            }

            public void OnProjectileHitTarget(GDProjectileLogic projectile, GDObject target, Vector3 position, Vector3 normal, bool isOtherOwner)
            {
                Record("HitTarget " + target.name, position);
            }

            public void OnProjectileHitNonTarget(GDProjectileLogic projectile, Collider collider, Vector3 position, Vector3 normal)
            {
                Record("HitNonTarget " + collider.name, position);
            }

            public void OnProjectileExpired(GDProjectileLogic projectile, Vector3 position)
            {
                Record("Expired", position);
            }

            public void OnProjectileBounced(GDProjectileLogic projectile, Collider collider, Vector3 position, Vector3 normal)
            {
                Record("Bounced " + collider.name, position);
            }

            public void OnProjectileStartsReturning(GDProjectileLogic projectile, Vector3 position)
            {
                Record("StartsReturning", position);
            }

            public void OnProjectileReturned(GDProjectileLogic projectile, Vector3 position)
            {
                Record("Returned", position);
            }

            /// <summary>
            /// All event texts are kept in arrival order, but only the latest position. Tests
            /// therefore read LastPosition right after the event whose position they check.
            /// </summary>
            private void Record(string text, Vector3 position)
            {
                Events.Add(text);
                LastPosition = position;
            }
        }

        /// <summary>
        /// One 60 Hz frame. The hand-traced positions below assume each frame advances every shot
        /// by exactly this step.
        /// </summary>
        private const float k_dt = 1.0f / 60.0f;

        private readonly GDEntrantObject m_player;
        private readonly GDEntrantObject m_rival;
        private readonly GDObject m_car;

        /// <summary>
        /// The rival sits 50 units behind at z = -50, so shots fired forward only meet objects that
        /// a test places itself. The car is the owner and launcher of every pool.
        /// </summary>
        public GDProjectileTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            m_rival = Spawn<GDEntrantObject>("Rival", 0, new Vector3(0, 0, -50));
            m_car = Solid("Car", GDObjectType.Vehicle, Vector3.zero, new Vector3(2, 1, 4), m_player);
        }

        /// <summary>
        /// A GDObject with a box collider and a rigidbody, so shots can hit it and the tests can
        /// read the push it gets from its body's velocity.
        /// </summary>
        private static GDObject Solid(string name, GDObjectType type, Vector3 position, Vector3 size, GDEntrantObject owner, GDObjectCategory category = 0)
        {
            return Spawn(name, type, position, owner, category, go =>
            {
                go.AddComponent<BoxCollider>().size = size;
                go.AddComponent<Rigidbody>();
            });
        }

        /// <summary>
        /// A bare collider with no GDObject. Shots can only report it as a non-target or bounce off
        /// it.
        /// </summary>
        private static BoxCollider Wall(string name, Vector3 centre, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.transform.position = centre;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        /// <summary>
        /// Built inactive and used as the physics prefab of bouncing shots. Its instances are named
        /// "Pellet(Clone)", which lets a test find the body.
        /// </summary>
        private static GameObject Pellet()
        {
            GameObject prefab = Inactive("Pellet");
            prefab.AddComponent<SphereCollider>().radius = 1;
            prefab.AddComponent<Rigidbody>();
            return prefab;
        }

        private static GDProjectileGameplayData Gameplay(params object[] fields)
        {
            return Set(new GDProjectileGameplayData(), fields);
        }

        /// <summary>
        /// Projectile data of that logic type, with the fields of that type's logic data, drawn once.
        /// </summary>
        private static GDProjectileData Data(GDProjectileLogicData.EType type, params object[] logicFields)
        {
            // A single render data entry, so the pool holds exactly one render pool, and
            // RenderPool can read index 0.
            GDProjectileData data = Asset<GDProjectileData>("m_projectileRenders", new[] { new GDProjectileRenderData() });
            // The type is written before Get() is called, because the logic fields are set on the
            // data object Get() returns.
            SetField(data.LogicData, "m_type", type);
            Set(data.LogicData.Get(), logicFields);
            return data;
        }

        private Receiver Weapon(GDProjectileGameplayData gameplay, GDProjectileData data, int count)
        {
            Receiver weapon = m_car.gameObject.AddComponent<Receiver>();
            // The car is both the owner and the launch object, and the Receiver gets every event.
            // The count caps how many shots can be live at once.
            weapon.Pool = new GDProjectilePool(m_car, m_car.gameObject, gameplay, data, weapon, count);
            return weapon;
        }

        private static List<GDProjectile> Live(GDProjectilePool pool)
        {
            List<GDProjectile> live = new List<GDProjectile>();
            // Enumerating the pool yields only live shots. Element 0 is the first shot still in
            // flight.
            foreach (GDProjectile projectile in pool)
            {
                live.Add(projectile);
            }
            return live;
        }

        private static GDProjectileRenderPool RenderPool(GDProjectilePool pool)
        {
            // Reads the private m_renderPools array by reflection. Renaming that field makes this
            // return null and the cast fail.
            FieldInfo field = typeof(GDProjectilePool).GetField("m_renderPools", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((GDProjectileRenderPool[])field.GetValue(pool))[0];
        }

        [Fact]
        public void APoolEmitsABallisticShotThatFallsAndHitsItsTarget()
        {
            GDObject target = Solid("Target", GDObjectType.Vehicle, new Vector3(0, 0, 20), new Vector3(4, 4, 1), m_rival, GDObjectCategory.PhysicalObject);
            Receiver weapon = Weapon(Gameplay("m_projectileRadius", 0.75f), Data(GDProjectileLogicData.EType.Ballistic, "m_gravity", 10.0f), 2);

            // The arguments are origin, velocity, direction, lifetime in seconds, and the distance
            // within which hits are ignored.
            weapon.Pool.EmitProjectile(new Vector3(0, 1, 1), new Vector3(0, 0, 30), Vector3.forward, 5, 0);
            RunFrames(30);

            // After n steps the drop is g dt^2 n(n+1)/2.
            GDProjectileLogic shot = Live(weapon.Pool)[0].Logic;
            AssertNear(new Vector3(0, -5, 30), shot.Velocity);
            // At step n the drop is g dt² (1+2+…+n). With n = 30 that is 465 · 10/3600 ≈ 1.29.
            // Meanwhile z = 1 + 30 · 30/60 = 16, and vy = -10 · 30/60 = -5.
            AssertNear(new Vector3(0, 1 - 10 * k_dt * k_dt * 465, 16), shot.Position);
            Assert.Empty(weapon.Events);

            // Target face at z = 19.5, less the radius.
            RunFrames(10);
            Assert.Equal(new[] { "HitTarget Target" }, weapon.Events);
            // The shot reaches z = 18.5 after 35 steps and 19 after 36, so the hit falls on step
            // 36 and is reported at the swept contact, 18.75. At that step vy = -10 · 36/60 = -6,
            // which sets the push direction (0, -6, 30).
            Assert.Equal(18.75f, weapon.LastPosition.z, 3);
            AssertNear(10 * new Vector3(0, -6, 30).normalized, target.GetRigidBody().velocity);
            // The shot's render instance is back in its pool once the hit ends the shot.
            Assert.Equal(0, RenderPool(weapon.Pool).Count);
        }

        [Fact]
        public void BallisticStepsFallStopWithTimeAndAreCappedToTheRange()
        {
            Receiver weapon = Weapon(Gameplay("m_range", 1.0f), Data(GDProjectileLogicData.EType.Ballistic, "m_gravity", 20.0f), 3);
            // Lifetime 0.04 s is 2.4 frames, so the shot can live at most three steps.
            weapon.Pool.EmitProjectile(new Vector3(0, 5, 0), new Vector3(0, 0, 10), Vector3.forward, 0.04f, 0);
            RunFrames(1);
            GDProjectileLogic shot = Live(weapon.Pool)[0].Logic;

            // With time scale zero these three frames must not advance or age the shot. Position
            // stays at its one-step value, (0, 5 - 20 dt², 10 dt).
            Time.timeScale = 0;
            RunFrames(3);
            Time.timeScale = 1;
            AssertNear(new Vector3(0, 5 - 20 * k_dt * k_dt, 10 * k_dt), shot.Position);

            // 0.04 s of lifetime: it expires at the end of its third step.
            RunFrames(2);
            Assert.Equal(new[] { "Expired" }, weapon.Events);
            // Three steps at 10 m/s cover 3 · 10/60 = 0.5, inside the range of 1.
            Assert.Equal(0.5f, weapon.LastPosition.z, 4);

            // A step at 100 m/s is about 1.67 units, longer than the range of 1. The first step is
            // therefore cut short and the shot expires on it.
            weapon.Pool.EmitProjectile(new Vector3(0, 5, 0), new Vector3(0, 0, 100), Vector3.forward, 5, 0);
            RunFrames(1);
            Assert.Equal(new[] { "Expired", "Expired" }, weapon.Events);
            // The expiry point is the origin plus one unit along that step's direction (0, -20 dt,
            // 100), with gravity already applied.
            AssertNear(new Vector3(0, 5, 0) + new Vector3(0, -20 * k_dt, 100).normalized, weapon.LastPosition);
        }

        [Fact]
        public void CollidersAndFilteredObjectsAreNonTargetsButArePushed()
        {
            // A filter asset with default fields. Under it, the Mine counts as a non-target and
            // the RivalCar still counts as a target.
            GDProjectileGameplayData gameplay = Gameplay("m_targetFilter", Asset<GDObjectFilterType>());
            Receiver weapon = Weapon(gameplay, Data(GDProjectileLogicData.EType.Ballistic), 3);
            Wall("Wall", new Vector3(0, 1, 10), new Vector3(4, 4, 1));
            GDObject mine = Solid("Mine", GDObjectType.Deployable, new Vector3(10, 1, 10), Vector3.one, m_rival, GDObjectCategory.FluffObject);
            GDObject rivalCar = Solid("RivalCar", GDObjectType.Vehicle, new Vector3(-10, 1, 10), Vector3.one, m_rival);

            weapon.Pool.EmitProjectile(new Vector3(0, 1, 3), new Vector3(0, 0, 60), Vector3.forward, 5, 0);
            weapon.Pool.EmitProjectile(new Vector3(10, 1, 3), new Vector3(0, 0, 60), Vector3.forward, 5, 0);
            weapon.Pool.EmitProjectile(new Vector3(-10, 1, 3), new Vector3(0, 0, 60), Vector3.forward, 5, 0);
            RunFrames(10);

            // The three shots run side by side, so the log is sorted before comparing instead of
            // relying on callback order.
            Assert.Equal(new[] { "HitNonTarget Mine", "HitNonTarget Wall", "HitTarget RivalCar" }, weapon.Events.ToArray().OrderBy(e => e));
            // The Mine is pushed along the shot, (0, 0, 10). The RivalCar's body stays still after
            // its hit.
            AssertNear(new Vector3(0, 0, 10), mine.GetRigidBody().velocity);
            Assert.Equal(Vector3.zero, rivalCar.GetRigidBody().velocity);

            // Hits within the ignore distance are skipped only until the shot has flown it.
            Wall("Far", new Vector3(0, 20, 10), new Vector3(4, 4, 1));
            // The wall face is at z = 9.5, which is 6.5 from the start and beyond the ignore
            // distance of 4, so this hit must still be reported.
            weapon.Pool.EmitProjectile(new Vector3(0, 20, 3), new Vector3(0, 0, 60), Vector3.forward, 5, 4);
            RunFrames(10);
            // Index 3, because the three earlier shots already logged one event each.
            Assert.Equal("HitNonTarget Far", weapon.Events[3]);
        }

        [Fact]
        public void BouncingShotsCountTheirBouncesAndExpireAtTheLimit()
        {
            // Two bounces are allowed. The walls at z = 5, 10 and 15 are 0.2 thick, so their faces
            // lie at 4.9, 9.9 and 14.9.
            Receiver weapon = Weapon(Gameplay("m_bounces", 2, "m_bounciness", 0.5f), Data(GDProjectileLogicData.EType.Bouncing, "m_physicsPrefab", Pellet(), "m_radius", 0.5f), 1);
            for (int i = 1; i <= 3; i++)
            {
                Wall("Wall" + i, new Vector3(0, 1, 5 * i), new Vector3(10, 10, 0.2f));
            }

            weapon.Pool.EmitProjectile(new Vector3(0, 1, 0), new Vector3(0, 0, 20), Vector3.forward, 5, 0);
            // The pellet's physics body is found now, while it is active, so the test can later
            // check that expiry turned it off.
            GameObject body = GameObject.Find("Pellet(Clone)");
            RunFrames(30);
            Assert.Equal(new[] { "Bounced Wall1", "Bounced Wall2" }, weapon.Events);
            Assert.Equal(10.0f, Live(weapon.Pool)[0].Logic.Position.z, 0);

            // The third wall is one bounce too many.
            RunFrames(20);
            Assert.Equal(new[] { "Bounced Wall1", "Bounced Wall2", "Expired" }, weapon.Events);
            // The expiry is reported at the third wall's face, 15 - 0.1 = 14.9.
            Assert.Equal(14.9f, weapon.LastPosition.z, 3);
            Assert.False(body.activeSelf);
        }

        [Fact]
        public void AFullPoolDropsTheShotAndAResetReturnsAllSilently()
        {
            // Capacity 2, so the third emission finds no free slot and is dropped without any
            // event.
            Receiver weapon = Weapon(Gameplay(), Data(GDProjectileLogicData.EType.Ballistic), 2);
            for (int i = 0; i < 3; i++)
            {
                weapon.Pool.EmitProjectile(new Vector3(i, 5, 0), new Vector3(0, 0, 10), Vector3.forward, 5, 0);
            }
            RunFrames(1);
            Assert.Equal(2, Live(weapon.Pool).Count);

            // Reset frees both slots without reporting anything. The two next emissions then fit,
            // and the log stays empty.
            weapon.Pool.Reset();
            weapon.Pool.EmitProjectile(Vector3.zero, Vector3.forward, Vector3.forward, 5, 0);
            weapon.Pool.EmitProjectile(Vector3.zero, Vector3.forward, Vector3.forward, 5, 0);
            Assert.Equal(2, Live(weapon.Pool).Count);
            Assert.Empty(weapon.Events);
        }

        [Fact]
        public void GroundedShotsLandAndRunOnTheGroundAndKeepTheirHeightOverDropsWhenAsked()
        {
            // The ground top is y = 0, spanning x and z from -10 to 10 and 10 to 30 respectively.
            // Both shots start at z = 12 and move at 20 m/s.
            Wall("Ground", new Vector3(0, -0.5f, 20), new Vector3(20, 1, 20));
            Receiver falling = Weapon(Gameplay(), Data(GDProjectileLogicData.EType.Grounded, "m_gravity", 20.0f), 1);
            Receiver level = Weapon(Gameplay(), Data(GDProjectileLogicData.EType.Grounded, "m_gravity", 20.0f, "m_ignoreGravityAboveDrops", true), 1);
            falling.Pool.EmitProjectile(new Vector3(-5, 1, 12), new Vector3(0, 0, 20), Vector3.forward, 5, 0);
            level.Pool.EmitProjectile(new Vector3(5, 1, 12), new Vector3(0, 0, 20), Vector3.forward, 5, 0);

            RunFrames(30);
            GDProjectileLogic fallingShot = Live(falling.Pool)[0].Logic;
            GDProjectileLogic levelShot = Live(level.Pool)[0].Logic;
            // After 30 frames the shot is at z = 22, still over ground, and has settled 0.05 above
            // it.
            Assert.Equal(0.05f, fallingShot.Position.y, 4);

            RunFrames(60);
            // After 90 frames z = 42, past the ground's end at 30, so gravity has pulled the
            // falling shot down. The level shot keeps its height instead.
            Assert.True(fallingShot.Position.y < -1.0f);
            Assert.Equal(0.05f, levelShot.Position.y, 4);
            Assert.Empty(falling.Events.Concat(level.Events));
        }

        [Fact]
        public void SplineShotsFollowTheirPointsInTheShotsFrameAndExpireAtTheEnd()
        {
            // The points are in the shot's own frame, where z runs along its direction. The path
            // starts at the emit point.
            Receiver weapon = Weapon(Gameplay(), Data(GDProjectileLogicData.EType.Spline, "m_points", new[] { new Vector3(0, 0, 10), new Vector3(5, 0, 20) }), 1);

            // The shot faces +x, so local z maps to world x and local x maps to world -z. At 30
            // m/s, 20 frames cover 10 units, which is exactly the first point.
            weapon.Pool.EmitProjectile(new Vector3(0, 5, 0), new Vector3(30, 0, 0), Vector3.right, 5, 0);
            RunFrames(20);
            GDProjectileLogic shot = Live(weapon.Pool)[0].Logic;
            AssertNear(new Vector3(10, 5, 0), shot.Position);
            RunFrames(30);
            Assert.Equal(new[] { "Expired" }, weapon.Events);
            // The local point (5, 0, 20) maps to world (20, 0, -5) plus the origin (0, 5, 0). The
            // path length is 10 + √125 ≈ 21.2, or about 42 frames, so 50 frames pass its end.
            AssertNear(new Vector3(20, 5, -5), weapon.LastPosition);

            // As ballistic shots, hits within the ignore distance are skipped only until it is flown.
            Wall("Far", new Vector3(6, 20, 0), new Vector3(1, 4, 4));
            // The wall face is at x = 5.5, beyond the ignore distance of 4 from the start, so the
            // hit is reported. It is event index 1, after the first shot's Expired.
            weapon.Pool.EmitProjectile(new Vector3(0, 20, 0), new Vector3(30, 0, 0), Vector3.right, 5, 4);
            RunFrames(20);
            Assert.Equal("HitNonTarget Far", weapon.Events[1]);
        }

        [Fact]
        public void BoomerangsHitATargetAndAreReeledBackToTheirOwner()
        {
            // A trigger sphere at z = 6. The boomerang reaches it without a physical bounce.
            Spawn("Target", 0, new Vector3(0, 0, 6), m_rival, 0, go => go.AddComponent<SphereCollider>().isTrigger = true);
            Receiver weapon = Weapon(Gameplay(), Data(GDProjectileLogicData.EType.BouncingBoomerang, "m_physicsPrefab", Pellet(), "m_radius", 0.5f, "m_returnSpeed", 30.0f), 1);

            weapon.Pool.EmitProjectile(new Vector3(0, 0, 2), new Vector3(0, 0, 20), Vector3.forward, 5, 0);
            RunFrames(20);
            Assert.Equal(new[] { "HitTarget Target", "StartsReturning" }, weapon.Events);
            // After the hit the shot heads back toward the car at the origin, at the return speed
            // of 30.
            AssertNear(new Vector3(0, 0, -30), Live(weapon.Pool)[0].Logic.Velocity);

            RunFrames(20);
            Assert.Equal(new[] { "HitTarget Target", "StartsReturning", "Returned" }, weapon.Events);
            AssertNear(m_car.transform.position, weapon.LastPosition);

            // Without a hit, the end of its lifetime sends it back.
            weapon.Pool.EmitProjectile(new Vector3(0, 0, -2), new Vector3(0, 0, -20), Vector3.back, 0.1f, 0);
            RunFrames(30);
            // Events 0 to 2 came from the first throw, so this throw's events start at index 3.
            Assert.Equal(new[] { "StartsReturning", "Returned" }, weapon.Events.GetRange(3, 2));
        }
    }
}
