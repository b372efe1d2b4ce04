/*
 * Checks the weapon gameplay component on the frame loop at 60 frames a second. Each test builds
 * weapon and projectile-system assets from named fields, mounts the weapon on a car owned by the
 * player entrant, and presses keys for a number of frames. It then checks cooldown state, turret
 * heading, beam geometry, or the order of labels in m_notes. Every Note action appends to that one
 * shared list, so an assertion on it sees all notes from all weapons in a test, in run order. One
 * test checks which weapon fields feed the weapon's checksum.
 */
using System.Collections.Generic;
using Engine;
using GameDesign;
using OnlineServices.Utility;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDWeaponTests : GameDesignTest
    {
        /// <summary>
        /// Notes its runs: its label and the name of the context's CurrentTarget.
        /// </summary>
        private class Note : GDAction
        {
            /// <summary>
            /// Set by Notes to the test's m_notes, so every Note in a test writes into one shared
            /// record.
            /// </summary>
            public List<string> Notes;
            public string Label;

            public override void Execute(ref GDContext context)
            {
                // With a target the note reads, for example, "Hit Target". Without one it is the
                // bare label, such as "Activate".
                Notes.Add(context.CurrentTarget != null ? Label + " " + context.CurrentTarget.name : Label);
            }
        }

        /// <summary>
        /// A condition the test switches.
        /// </summary>
        private class Switch : GDCondition
        {
            /// <summary>
            /// Read on every check, so flipping it between frames changes the result from the next
            /// frame on.
            /// </summary>
            public bool On;

            public override bool IsFulfilledInternal(ref GDContext context)
            {
                return On;
            }
        }

        private readonly List<string> m_notes = new List<string>();
        /// <summary>
        /// The player owns the cars and the rival owns the targets. Both stand well behind the
        /// origin, out of the cones and rays aimed along +Z.
        /// </summary>
        private readonly GDEntrantObject m_player;
        private readonly GDEntrantObject m_rival;

        public GDWeaponTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, new Vector3(0, 0, -50));
            m_rival = Spawn<GDEntrantObject>("Rival", 0, new Vector3(0, 0, -60));
        }

        private GDActionArray Notes(string label)
        {
            // Each call makes a new instance, so one test can hang differently labelled notes on
            // several action fields.
            Note note = ScriptableObject.CreateInstance<Note>();
            note.Notes = m_notes;
            note.Label = label;
            return Actions(note);
        }

        private static GDConditionInputActive Key(KeyCode key)
        {
            // Sets the asset's m_key field to the given key; the result is used as a weapon's
            // m_activationInput.
            return Asset<GDConditionInputActive>("m_key", key);
        }

        private static StringArray Muzzle()
        {
            // Names the "Muzzle" node that Car builds, as the single entry of m_muzzleNodes.
            return Items<StringArray>("Muzzle");
        }

        /// <summary>
        /// A car facing +Z, a "Turret" node 1 up with a "Muzzle" node 3 ahead, given the weapon.
        /// </summary>
        private GDWeaponComponent Car(GDWeapon weaponAsset)
        {
            // The car sits at the origin facing +Z. With the turret unrotated, the muzzle is at
            // (0, 1, 3) in world space, and the projectile, shape and laser figures below start
            // from that point.
            GDObject car = Spawn("Car", GDObjectType.Vehicle, Vector3.zero, m_player, 0, go =>
            {
                go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
                GameObject turret = new GameObject("Turret");
                turret.transform.SetParent(go.transform, false);
                turret.transform.localPosition = new Vector3(0, 1, 0);
                turret.AddComponent<ModelNode>();
                GameObject muzzle = new GameObject("Muzzle");
                muzzle.transform.SetParent(turret.transform, false);
                muzzle.transform.localPosition = new Vector3(0, 0, 3);
                muzzle.AddComponent<ModelNode>();
                // The loadout holds one entry, pointing at the given weapon asset.
                SetField(go.AddComponent<GDWeaponLoadout>(), "m_weapons", Items<GDWeaponEntryArray>(Set(new GDWeaponEntry(), "m_weapon", weaponAsset)));
            });
            // One frame runs before the weapon component is read from the car.
            RunFrames(1);
            return car.GetGameplayComponent<GDWeaponComponent>();
        }

        private GDObject Target(string name, Vector3 position, GDObjectType type = GDObjectType.Vehicle)
        {
            // The 4 by 4 by 1 box puts a target's near face half a unit in front of its centre, so
            // a target at z = 13 is hit at z = 12.5.
            return Spawn(name, type, position, m_rival, 0, go => go.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1));
        }

        private static float Heading(Transform node)
        {
            // Projects the node's local forward onto the ZX plane. The angle is brought into the
            // range centred on 0, so an unrotated turret reads 0 and one turned to face +X reads
            // 90.
            return VectorUtils.AngleOfVectorInZXPlane(node.localRotation * Vector3.forward).CenterAround(0, 360);
        }

        private static int Hash(IChecksumable data)
        {
            // SDBM hash over whatever the object appends, so two objects match only if they append
            // the same values in the same order.
            SDBMHash hash = new SDBMHash();
            data.AppendToChecksum(hash);
            return hash.Hash();
        }

        [Fact]
        public void ThePlayersKeyFiresTheCarsWeaponThroughItsCooldownAndProjectileSystem()
        {
            // Straight ahead of the muzzle at its height, 16.5 units from the muzzle to the
            // target's face at z = 19.5.
            Target("Target", new Vector3(0, 1, 20));
            GDProjectileGameplayData shots = Set(new GDProjectileGameplayData(), "m_speed", 60.0f, "m_onProjectileHitTarget", Notes("Hit"));
            GDProjectileSystemProjectile gun = Asset<GDProjectileSystemProjectile>("m_muzzleNodes", Muzzle(), "m_projectileProperties", shots, "m_onFire", Notes("Fire"));
            GDWeaponComponent weapon = Car(Asset<GDWeapon>(
                "m_activationInput", Key(KeyCode.Space), "m_deactivateWhenActivationIsFalse", true,
                "m_cooldown", Asset<GDCooldownStandard>("m_duration", 1.0f, "m_charges", 1),
                "m_onActivate", Notes("Activate"), "m_onDeactivate", Notes("Deactivate"), "m_projectileSystem", gun));
            // The weapon's projectile system is the projectile-system component, and its pool
            // holds the projectiles still flying.
            GDProjectilePool pool = ((GDProjectileSystemProjectileComponent)weapon.ProjectileSystem).Pool;

            Input.PressKey(KeyCode.Space);
            RunFrames(1);
            // The cooldown has one charge, so the shot fired on the first frame leaves it not
            // ready for the next second.
            Assert.False(weapon.Cooldown.IsReady());
            HashSet<GDProjectile>.Enumerator live = pool.GetEnumerator();
            Assert.True(live.MoveNext());
            // The projectile leaves along the car's forward at the asset's speed of 60.
            AssertNear(new Vector3(0, 0, 60), live.Current.Logic.Velocity);

            Input.ReleaseKey(KeyCode.Space);
            // Releasing the key deactivates the weapon because m_deactivateWhenActivationIsFalse
            // is set. The 16.5 units at 60 units a second take about 16.5 frames, so the hit lands
            // within the 21 frames. The notes therefore arrive as activate, fire, deactivate, then
            // hit.
            RunFrames(21);
            Assert.Equal(new[] { "Activate", "Fire", "Deactivate", "Hit Target" }, m_notes);
        }

        [Fact]
        public void ATurretTurnsTowardItsTargetWithinItsTurnRateAndRecentresWhenIdle()
        {
            // The turret turns at up to 90 degrees a second with full aim assist, and
            // m_recentreSpeed sets how fast it swings back to centre.
            GDProjectileSystemProjectile gun = Asset<GDProjectileSystemProjectile>("m_muzzleNodes", Muzzle(), "m_horizontallyRotatingNode", "Turret",
                "m_maxTurretRotationSpeed", 90.0f, "m_aimAssistStrength", 1.0f, "m_recentreSpeed", 10.0f);
            // A sphere of radius 30 around the car; the target at distance 20 lies inside it.
            GDTargetting targetting = Asset<GDTargetting>("m_shape", GDShape.CreateSphere(Vector3.zero, 30));
            GDWeaponComponent weapon = Car(Asset<GDWeapon>("m_targetting", targetting, "m_projectileSystem", gun));
            // The same gun on a car without targetting leaves this one's turret turning.
            Car(Asset<GDWeapon>("m_projectileSystem", gun)).transform.position = new Vector3(0, 0, -40);
            Transform turret = weapon.transform.Find("Turret");
            // Due +X from the car, so the bearing the turret has to reach is a quarter turn.
            GDObject target = Target("Target", new Vector3(20, 1, 0));

            // 90 degrees a second.
            RunFrames(30);
            // 30 frames is 0.5 s, which at 90 degrees a second turns the turret by 45.
            Assert.Equal(45.0f, Heading(turret), 2);
            RunFrames(60);
            // Another 60 frames would allow 90 more degrees, but the heading stops at the target's
            // bearing of 90.
            Assert.Equal(90.0f, Heading(turret), 2);

            GDContext context = target.Context;
            // A destroyed target leaves the weapon nothing to aim at, so the turret recentres.
            target.SetStatus(GDObjectStatus.Destroyed, ref context);
            RunFrames(30);
            // Recentring decays the heading exponentially: after 0.5 s at rate 10 it is 90 × e^-5,
            // about 0.61 degrees.
            Assert.Equal(90.0f * Mathf.Exp(-10.0f * 0.5f), Heading(turret), 3);
        }

        [Fact]
        public void APressThatCannotActivateTheWeaponRunsTheFailActionsOfItsReasonOnce()
        {
            // Starts off, so the first press is refused.
            Switch allowed = ScriptableObject.CreateInstance<Switch>();
            GDWeaponComponent weapon = Car(Asset<GDWeapon>(
                "m_activationInput", Key(KeyCode.Space), "m_activationConditions", Conditions(allowed), "m_deactivateWhenActivationIsFalse", true,
                "m_cooldown", Asset<GDCooldownStandard>("m_duration", 10.0f, "m_charges", 1),
                "m_onActivate", Notes("Activate"), "m_onActivateFailInvalid", Notes("Invalid"), "m_onActivateFailCooldown", Notes("Cooldown")));

            Input.PressKey(KeyCode.Space);
            // The key is held for three frames while the condition is false, yet "Invalid" is
            // noted only once.
            RunFrames(3);
            Input.ReleaseKey(KeyCode.Space);
            allowed.On = true;
            Input.PressKey(KeyCode.Space);
            // With the condition now true, this press activates the weapon and takes the
            // cooldown's only charge for 10 s.
            RunFrames(1);
            Input.ReleaseKey(KeyCode.Space);
            RunFrames(1);
            Input.PressKey(KeyCode.Space);
            // This press comes during the cooldown and notes "Cooldown" once over three held
            // frames.
            RunFrames(3);
            Assert.Equal(new[] { "Invalid", "Activate", "Cooldown" }, m_notes);
            // The refused press leaves the weapon inactive even though the key is still held.
            Assert.False(weapon.IsActive);
        }

        [Fact]
        public void TheWeaponsFlagsAndConditionsSayWhenItDeactivates()
        {
            GDWeaponComponent oneShot = Car(Asset<GDWeapon>(
                "m_activationInput", Key(KeyCode.Space), "m_deactivateWhenCooldownIsNotReady", true,
                "m_cooldown", Asset<GDCooldownStandard>("m_duration", 0.5f, "m_charges", 1), "m_onActivate", Notes("Shot")));
            Input.PressKey(KeyCode.Space);
            RunFrames(2);
            // The weapon is already off two frames after the press.
            Assert.False(oneShot.IsActive);
            RunFrames(31);
            // The key stays held, so once the cooldown is ready again (30 frames) the weapon
            // reactivates and notes a second "Shot".
            Assert.Equal(new[] { "Shot", "Shot" }, m_notes);

            Switch stop = ScriptableObject.CreateInstance<Switch>();
            // There is no deactivate-when-released flag, so only the stop condition ends this
            // activation. The cooldown is spent on deactivation rather than on activation.
            GDWeaponComponent beam = Car(Asset<GDWeapon>(
                "m_activationInput", Key(KeyCode.A), "m_deactivationConditions", Conditions(stop),
                "m_cooldown", Asset<GDCooldownStandard>("m_duration", 1.0f, "m_charges", 1),
                "m_cooldownUsage", GDWeapon.ECooldownUsage.UseOnDeactivation, "m_onDeactivate", Notes("Stop")));
            Input.PressKey(KeyCode.A);
            RunFrames(1);
            Input.ReleaseKey(KeyCode.A);
            RunFrames(5);
            // Five frames after the key is released the beam is still on, and its cooldown is
            // still untouched.
            Assert.True(beam.IsActive && beam.Cooldown.IsReady());
            stop.On = true;
            RunFrames(1);
            // One frame after the condition flips, the weapon is off and its cooldown has been
            // spent.
            Assert.False(beam.IsActive || beam.Cooldown.IsReady());
        }

        [Fact]
        public void AShapeWeaponHitsTheTargetsInItsShapeShotByShotAndReloadsItsClip()
        {
            // A cone from the muzzle along forward with range 10 and angle 90. It fires 10 shots a
            // second from a two-shot clip, firing the whole clip from one activation, and reloads
            // in 0.5 s.
            GDProjectileSystemShape flamer = Asset<GDProjectileSystemShape>("m_muzzleNodes", Muzzle(),
                "m_shape", GDShape.CreateCone(Vector3.zero, Vector3.forward, 10, 90, 0), "m_rateOfFire", 10.0f,
                "m_shotsInClip", 2, "m_fireAllClip", true, "m_reloadTime", 0.5f, "m_onHitTarget", Notes("Hit"), "m_onReload", Notes("Reload"));
            Car(Asset<GDWeapon>("m_activationInput", Key(KeyCode.Space), "m_deactivateWhenActivationIsFalse", true, "m_projectileSystem", flamer));
            Target("Near", new Vector3(0, 1, 8));
            // A deployable rather than a vehicle, and it is hit as well.
            Target("Mine", new Vector3(1, 1, 6), GDObjectType.Deployable);
            // Level with the muzzle at z = 3 and straight out to its side, so it is never hit.
            Target("Aside", new Vector3(8, 1, 3));
            // 17 units ahead of the muzzle, beyond the cone's range of 10.
            Target("Far", new Vector3(0, 1, 20));

            Input.PressKey(KeyCode.Space);
            RunFrames(1);
            Input.ReleaseKey(KeyCode.Space);
            RunFrames(40);
            // A single frame of input empties the clip. Two shots each hit both objects in the
            // cone, then the reload runs, all within 40 frames (0.67 s).
            Assert.Equal(new[] { "Hit Near", "Hit Mine", "Hit Near", "Hit Mine", "Reload" }, m_notes);
        }

        [Fact]
        public void OnlyTheCriticalHitMultiplierFeedsTheWeaponChecksum()
        {
            // The hash of the single float 2.0, to compare with a weapon's checksum.
            SDBMHash expected = new SDBMHash();
            expected.Append(2.0f);
            // Changing the target and critical-hit flags leaves the checksum equal to that of 2.0
            // alone, so neither flag is appended. The default multiplier hashes as 2.0.
            Assert.Equal(expected.Hash(), Hash(Asset<GDWeapon>("m_requireTargetToActivate", true, "m_canCriticallyHit", false)));
            // A multiplier of 3 changes the checksum.
            Assert.NotEqual(expected.Hash(), Hash(Asset<GDWeapon>("m_criticalHitMultiplier", 3.0f)));
        }

        [Fact]
        public void ALaserBeamStopsAtWhatItTouchesHitsItAtItsRateAndIsPreparedForEachCamera()
        {
            // The range of 30 reaches past the target, so the beam ends at what it touches, not at
            // its range.
            GDLaserGameplayData laser = Set(new GDLaserGameplayData(), "m_range", 30.0f, "m_onHitTarget", Notes("Burn"));
            GDProjectileSystemLaser system = Asset<GDProjectileSystemLaser>("m_muzzleNodes", Muzzle(), "m_laserProperties", laser);
            GDWeaponComponent weapon = Car(Asset<GDWeapon>("m_activationInput", Key(KeyCode.Space), "m_deactivateWhenActivationIsFalse", true, "m_projectileSystem", system));
            // The weapon's projectile system is the laser component, which exposes the beam
            // length, its plane and its particles.
            GDProjectileSystemLaserComponent beam = (GDProjectileSystemLaserComponent)weapon.ProjectileSystem;
            Target("Target", new Vector3(0, 1, 13));
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            // Beside the beam at mid-length, so the billboarded plane is turned to face +X.
            camera.transform.position = new Vector3(10, 1, 8);

            // Muzzle z = 3 to the target's face at z = 12.5.
            Input.PressKey(KeyCode.Space);
            RunFrames(1);
            Assert.Equal(9.5f, beam.BeamLength, 4);
            RunFrames(11);
            // Twelve frames on the target give two burns.
            Assert.Equal(new[] { "Burn Target", "Burn Target" }, m_notes);

            GDLaserBillboardedPlane plane = beam.Beam.Plane;
            // Corner 3 is at the beam's far end on the target's face, 0.25 above the beam's axis
            // at height 1.
            AssertNear(new Vector3(0, 1.25f, 12.5f), plane.Corners[3]);
            Assert.InRange(beam.Particles.Particles.Count, 9, 10);

            Input.ReleaseKey(KeyCode.Space);
            RunFrames(1);
            // One frame after release the beam's object is inactive.
            Assert.False(beam.Beam.gameObject.activeSelf);
        }
    }
}
