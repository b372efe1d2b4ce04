/*
 * Runs game-design actions against a small scene: a player at the origin owning Car at the origin
 * and Mine at x = 1, and a rival at x = 20 owning RivalCar at x = 3 and FarCar at x = 50. Each
 * test builds actions as assets with Asset, passing field names and values in pairs, executes them
 * with a GDContext taken from an object, and advances frames with RunFrames where an action is
 * timed. Distances from the origin decide which objects area actions reach.
 */
using AI;
using GameDesign;
using Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDActionTests : GameDesignTest
    {
        private readonly GDEntrantObject m_player;
        private readonly GDObject m_car;
        private readonly GDObject m_rivalCar;
        private readonly GDObject m_farCar;
        private readonly GDObject m_mine;

        public GDActionTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            GDEntrantObject rival = Spawn<GDEntrantObject>("Rival", 0, new Vector3(20, 0, 0));
            m_car = Spawn("Car", GDObjectType.Vehicle, Vector3.zero, m_player);
            m_rivalCar = Spawn("RivalCar", GDObjectType.Vehicle, new Vector3(3, 0, 0), rival);
            m_farCar = Spawn("FarCar", GDObjectType.Vehicle, new Vector3(50, 0, 0), rival);
            m_mine = Spawn("Mine", GDObjectType.Deployable, new Vector3(1, 0, 0), m_player);
        }

        /// <summary>
        /// Runs an action once with Car's context and the given target, or no target when none is
        /// passed.
        /// </summary>
        private void RunOnCar(GDAction action, GDObject target = null)
        {
            GDContext context = m_car.Context;
            context.CurrentTarget = target;
            action.Execute(ref context);
        }

        [Fact]
        public void ControlFlowActionsRunAsTheirObjectRunsThem()
        {
            CountingAction delayed = Counter();
            GDActionArray actions = Actions(
                Asset<GDActionDelayed>("m_delay", 0.25f, "m_actions", Actions(Asset<GDActionSetStatus>("m_object", GDObjectSelectorAny.CurrentTarget), delayed)),
                Asset<GDActionTargetVehicles>("m_centerOn", GDObjectSelectorSingle.Owner, "m_AOE", GDShape.CreateSphere(Vector3.zero, 5), "m_actionOnEachTarget",
                    Actions(Asset<GDActionWriteRegistry>("m_objectToWriteTo", GDObjectSelectorAny.CurrentTarget, "m_registryKey", "Hit", "m_valueToWrite", Asset<GDValue>("m_value", 1.5f)))),
                Asset<GDActionConditional>("m_conditions", Conditions(Asset<GDConditionObjectStatus>("m_status", GDObjectStatus.Destroyed)),
                    "m_elseActions", Actions(Object.Instantiate(Asset<GDActionActionOnObjects>("m_affectedObjects", GDObjectSelectorAny.OwnedObjects, "m_filterByIndex", "1",
                        "m_actionsOnEachObject", Actions(Asset<GDActionDeactivateObject>("m_objectToDeactivate", GDObjectSelectorAny.CurrentObject)))))));
            GDContext context = m_player.Context;
            context.CurrentTarget = m_farCar;

            actions.Execute(ref context);

            // The sphere of radius 5 around the owner, the player at the origin, reaches Car at
            // distance 0 and RivalCar at 3 but not FarCar at 50, so only those two get Hit = 1.5.
            Assert.Equal(1.5f, m_car.GetRegisterValue("Hit"));
            Assert.Equal(1.5f, m_rivalCar.GetRegisterValue("Hit"));
            Assert.Equal(0.0f, m_farCar.GetRegisterValue("Hit"));
            // The Destroyed status check is not met, so the else branch runs: of the player's
            // owned objects the index filter 1 leaves the mine, which is deactivated, while the
            // car stays Active. That branch runs an Instantiate clone of its asset, which must
            // keep its fields to do this.
            Assert.Equal(GDObjectStatus.Active, m_car.Status);
            Assert.Equal(GDObjectStatus.Inactive, m_mine.Status);

            // After 14 frames the 0.25 s delay has not yet run the delayed actions, so FarCar is
            // still Active; by 24 frames they have run once, ending with the target FarCar
            // destroyed.
            RunFrames(14);
            Assert.Equal(GDObjectStatus.Active, m_farCar.Status);
            RunFrames(10);
            Assert.True(m_farCar == null);
            Assert.Equal(1, delayed.Count);
        }

        [Fact]
        public void RepeatingActionsRunTheirTicksAtTheDelay()
        {
            // Three repeating actions on the car, each every 0.02 s: one waits a full delay before
            // its first tick, one ticks at once, and one has zero ticks set.
            CountingAction later = Counter(), now = Counter(), once = Counter();
            RunOnCar(Asset<GDActionRepeating>("m_delay", 0.02f, "m_actions", Actions(later)));
            RunOnCar(Asset<GDActionRepeating>("m_delay", 0.02f, "m_beginTickingImmediately", true, "m_actions", Actions(now)));
            RunOnCar(Asset<GDActionRepeating>("m_delay", 0.02f, "m_numberOfTicks", 0, "m_actions", Actions(once)));

            // After two frames only the immediate one has ticked; after six, both have two ticks;
            // after 26, both stop at three with the tick count left at default, while zero ticks
            // still runs the actions once.
            RunFrames(2);
            Assert.Equal(new[] { 0, 1 }, new[] { later.Count, now.Count });
            RunFrames(4);
            Assert.Equal(new[] { 2, 2 }, new[] { later.Count, now.Count });
            RunFrames(20);
            Assert.Equal(new[] { 3, 3, 1 }, new[] { later.Count, now.Count, once.Count });
        }

        /// <summary>
        /// A continuing action whose instance cannot run, so stops as it starts; counts the frames it still gets.
        /// </summary>
        private class StoppingAction : GDContinuingAction
        {
            public int Ticks;

            public override GDContinuingActionInstance CreateInstance()
            {
                return new Instance();
            }

            private class Instance : GDContinuingActionInstance
            {
                public override void Initialise()
                {
                    // Stopping within Initialise must keep FastTick from ever running; the test
                    // expects Ticks to stay 0.
                    Stop();
                }

                public override void FastTick()
                {
                    ((StoppingAction)m_action).Ticks++;
                }
            }
        }

        [Fact]
        public void ContinuousActionsTickEachFrameAndPhysicsStepForTheirDuration()
        {
            CountingAction frames = Counter(), steps = Counter(), never = Counter();
            StoppingAction stopped = Asset<StoppingAction>();
            // Three continuing actions: one lasting 0.02 s with both frame and physics ticks, one
            // of zero duration, and one that stops itself at once.
            RunOnCar(Asset<GDActionContinuous>("m_duration", 0.02f, "m_onTick", Actions(frames), "m_onPhysicsTick", Items<GDPhysicalActionArray>(steps)));
            RunOnCar(Asset<GDActionContinuous>("m_duration", 0.0f, "m_onTick", Actions(never)));
            RunOnCar(stopped);

            RunFrames(10);

            // The 0.02 s action gets exactly two frame ticks; the zero-length and self-stopping
            // ones get none. Physics steps are only held between one and three, and must not grow
            // once the action has ended.
            Assert.Equal(new[] { 2, 0, 0 }, new[] { frames.Count, never.Count, stopped.Ticks });
            int stepsWhileRunning = steps.Count;
            Assert.InRange(stepsWhileRunning, 1, 3);
            RunFrames(10);
            Assert.Equal(stepsWhileRunning, steps.Count);
        }

        [Fact]
        public void ConditionalsChooseTheirBranchAndTheRemoteModeGuardsStatus()
        {
            CountingAction then = Counter(), otherwise = Counter();
            GDAction conditional = Asset<GDActionPhysicalConditional>("m_conditions", Conditions(Asset<GDConditionObjectStatus>()),
                "m_actions", Items<GDPhysicalActionArray>(then), "m_elseActions", Items<GDPhysicalActionArray>(otherwise));

            // The default status condition holds with RivalCar as target and fails with no target,
            // so each branch runs once.
            RunOnCar(conditional, m_rivalCar);
            RunOnCar(conditional, null);
            Assert.Equal(new[] { 1, 1 }, new[] { then.Count, otherwise.Count });

            // With RivalCar no longer locally controlled, a status change in the default affect
            // mode leaves it Active; LocalAffectsRemote lets the change through, and
            // m_applyToRemoteObjects set to false blocks it again even in that mode.
            SetField(m_rivalCar, "m_isLocallyControlled", false);
            RunOnCar(Asset<GDActionSetStatus>("m_object", GDObjectSelectorAny.CurrentTarget, "m_status", GDObjectStatus.Disabled), m_rivalCar);
            Assert.Equal(GDObjectStatus.Active, m_rivalCar.Status);
            RunOnCar(Asset<GDActionSetStatus>("m_object", GDObjectSelectorAny.CurrentTarget, "m_status", GDObjectStatus.Disabled, "m_affectMode", GDRemoteAffectMode.LocalAffectsRemote), m_rivalCar);
            Assert.Equal(GDObjectStatus.Disabled, m_rivalCar.Status);
            RunOnCar(Asset<GDActionSetStatus>("m_object", GDObjectSelectorAny.CurrentTarget, "m_status", GDObjectStatus.Active, "m_applyToRemoteObjects", false, "m_affectMode", GDRemoteAffectMode.LocalAffectsRemote), m_rivalCar);
            Assert.Equal(GDObjectStatus.Disabled, m_rivalCar.Status);
            RunOnCar(Asset<GDActionActivateObject>("m_objectToActivate", GDObjectSelectorAny.CurrentTarget), m_mine);
            Assert.Equal(GDObjectStatus.Active, m_mine.Status);
        }
    
        /// <summary>
        /// A vehicle with a box collider (2 x 1 x 4 about the centre) and a rigidbody.
        /// </summary>
        private static GDObject SpawnPhysical(string name, Vector3 position, GDEntrantObject owner, Vector3 colliderCentre)
        {
            return Spawn(name, GDObjectType.Vehicle, position, owner, 0, go =>
            {
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.center = colliderCentre;
                box.size = new Vector3(2, 1, 4);
                go.AddComponent<Rigidbody>();
            });
        }

        [Fact]
        public void PhysicalActionsPushSpinSpeedTeleportAndIgnoreCollisions()
        {
            // Truck's collider centre sits 0.25 above its pivot; RivalTruck's is at its pivot, 3 m
            // along x, owned by the rival entrant.
            GDObject car = SpawnPhysical("Truck", Vector3.zero, m_player, new Vector3(0, 0.25f, 0));
            GDObject rivalCar = SpawnPhysical("RivalTruck", new Vector3(3, 0, 0), m_rivalCar.Owner, Vector3.zero);
            Rigidbody carBody = car.GetRigidBody();
            Rigidbody rivalBody = rivalCar.GetRigidBody();
            GDDirection fromPlayer = Asset<GDDirectionBetweenObjects>("m_from", GDObjectSelectorSingle.Owner, "m_to", GDObjectSelectorSingle.CurrentObject);
            GDContext context = car.Context;
            context.CurrentTarget = rivalCar;
            context.CurrentAggressor = car;

            // Two pushes along the direction from the player, a yaw impulse of 3 and an
            // ignore-collisions action, run as one physical action array with RivalTruck as
            // target.
            Items<GDPhysicalActionArray>(Asset<GDActionPhysicalPush>("m_direction", fromPlayer, "m_forceMode", ForceMode.VelocityChange),
                Asset<GDActionPhysicalPush>("m_direction", fromPlayer, "m_forceMode", ForceMode.VelocityChange, "m_fixedEnergy", true),
                Asset<GDActionPhysicalYRotation>("m_forceMode", ForceMode.Impulse, "m_force", 3.0f), Asset<GDActionIgnoreCollisions>()).Execute(ref context);

            // Twice the kinetic energy: speed times sqrt(2).
            AssertNear(new Vector3(Mathf.Sqrt(200), 0, 0), rivalBody.velocity);
            // Since sqrt(200) is 10 times sqrt(2), the first push brings RivalTruck to 10 along x
            // and the fixed-energy push adds as much kinetic energy again; the yaw impulse of 3
            // ends as an angular velocity of 3 about y.
            AssertNear(new Vector3(0, 3, 0), rivalBody.angularVelocity);
            Assert.True(Physics.GetIgnoreCollision(rivalCar.Colliders[0], car.Colliders[0]));
            // m_action 1 turns the ignoring off again for the same pair of colliders.
            Asset<GDActionIgnoreCollisions>("m_action", 1).Execute(ref context);
            Assert.False(Physics.GetIgnoreCollision(rivalCar.Colliders[0], car.Colliders[0]));

            // 3 m away: 70 % of the force.
            rivalBody.velocity = Vector3.zero;
            rivalBody.mass = 2;
            Asset<GDActionExplosionPush>("m_sourceObject", GDObjectSelectorSingle.Owner).Execute(ref context);
            AssertNear(new Vector3(7, 0, 0), rivalBody.velocity);
            // As a PhysicalObject the same explosion adds 3.5 more, half the 7 the vehicle got,
            // bringing the speed to 10.5.
            SetField(rivalCar, "m_objectCategory", GDObjectCategory.PhysicalObject);
            Asset<GDActionExplosionPush>("m_sourceObject", GDObjectSelectorSingle.Owner).Execute(ref context);
            AssertNear(new Vector3(10.5f, 0, 0), rivalBody.velocity);

            Asset<GDActionSetSpeed>("m_speed", 5.0f).Execute(ref context);
            // An absolute speed of 5 along the current direction, then a relative change of 2,
            // gives 5 + 2 = 7 along x.
            Asset<GDActionSetSpeed>("m_speed", 2.0f, "m_mode", GDChangeSpeedMode.Relative).Execute(ref context);
            AssertNear(new Vector3(7, 0, 0), rivalBody.velocity);

            carBody.velocity = Vector3.forward;
            context.CurrentObject = car;
            // With no m_transform the car lands at (3, 0.25, 0): RivalTruck's x and z, raised by
            // the 0.25 of its own collider centre, with its velocity cleared.
            Asset<GDActionSetTransform>("m_objectToMove", GDObjectSelectorAny.CurrentObject).Execute(ref context);
            AssertNear(new Vector3(3, 0.25f, 0), car.transform.position);
            Assert.Equal(Vector3.zero, carBody.velocity);
            // Relative to the target with a local offset of one forward, the car ends one unit
            // further along z.
            Asset<GDActionSetTransform>("m_objectToMove", GDObjectSelectorAny.CurrentObject,
                "m_transform", Asset<GDTransform>("m_relativeTo", GDObjectSelectorSingle.CurrentTarget, "m_localOffset", Vector3.forward)).Execute(ref context);
            AssertNear(new Vector3(3, 0.25f, 1), car.transform.position);
        }
    
        [Fact]
        public void SetCTFRoleRebalancesWithATeammateNotTheVehicleJustGivenItsRole()
        {
            // Two NPC cars on team A, at z = 0 and z = -10, with a team B flag at z = 100. Giving
            // cars[0] the Defensive role must leave it Defensive and move the other teammate to
            // Offensive.
            AIManager.Instance().GameMode = EGameMode.CaptureTheFlag;
            GDVehicleObject[] cars = new GDVehicleObject[2];
            for (int i = 0; i < 2; i++)
            {
                GDEntrantObject npc = Spawn<GDEntrantObject>("Npc" + i, 0, Vector3.zero);
                npc.Team = new Team(TeamManager.TeamID.TeamA);
                cars[i] = GDVehicleTests.Vehicle("Npc" + i + "Car", new Vector3(0f, 0f, -10f * i), npc, true);
            }
            SetField(Spawn<GDContraptionObjectiveObject>("FlagB", 0, new Vector3(0f, 0f, 100f)), "m_team", TeamManager.TeamID.TeamB);
            GDContext context = cars[0].Context;

            Asset<GDActionSetCTFRole>("m_roleToApply", AIManager.CTFRole.Defensive).Execute(ref context);
            Assert.Equal(new[] { AIManager.CTFRole.Defensive, AIManager.CTFRole.Offensive }, new[] { cars[0].VehicleAI.CTFRole, cars[1].VehicleAI.CTFRole });
        }

        [Fact]
        public void NavMeshObstaclesOfTheSelectedObjectsAreSwitched()
        {
            NavMeshObstacle obstacle = new GameObject("Barrier").AddComponent<NavMeshObstacle>();
            // Parented to the mine with its local pose kept.
            obstacle.transform.SetParent(m_mine.transform, false);
            GDContext context = m_car.Context;
            context.CurrentTarget = m_mine;

            Asset<GDActionChangeNavMeshObstacleState>("m_affectedObject", GDObjectSelectorAny.CurrentTarget, "m_navMeshObstacleOn", true).Execute(ref context);
            Assert.True(obstacle.enabled && obstacle.carving);
            // With m_navMeshObstacleOn left at its default the action switches both enabled and
            // carving off.
            Asset<GDActionChangeNavMeshObstacleState>("m_affectedObject", GDObjectSelectorAny.CurrentTarget).Execute(ref context);
            Assert.False(obstacle.enabled || obstacle.carving);
        }
    }
}
