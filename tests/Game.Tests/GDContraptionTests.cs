/*
 * Exercises contraption behaviours end to end: spline transporters, a pressure pad timer, a
 * state-machine door, a team objective, a boost pad and a placement lift. Each test configures
 * assets by private field name and places a contraption whose sphere trigger detects vehicles. It
 * spawns cars owned by the player created in the constructor, advances the frame loop, and checks
 * positions, states and how often each CountingAction fired. The frame counts in the asserts line
 * up with 60 frames a second, so 12 frames stand for 0.2 s.
 */
using System.Collections.Generic;
using AI;
using Engine;
using GameDesign;
using Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDContraptionTests : GameDesignTest
    {
        /// <summary>
        /// Spawned before every test. Car gives it ownership when no owner is passed, and its
        /// context supplies the aggressor in the state-machine test.
        /// </summary>
        private readonly GDEntrantObject m_player;

        public GDContraptionTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
        }

        /// <summary>
        /// A woken contraption of the asset with a trigger sphere of the radius.
        /// </summary>
        private static T Contraption<T>(GDContraption asset, Vector3 position, float radius, params object[] fields) where T : GDContraptionObject
        {
            // The object starts inactive so the added component wakes only at SetActive below. By
            // then the position, the trigger, the test fields and m_contraption are all in place;
            // activating earlier would wake it before the asset is assigned.
            GameObject go = Inactive(typeof(T).Name);
            go.transform.position = position;
            SphereCollider trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = radius;
            T contraption = Set(go.AddComponent<T>(), fields);
            SetField(contraption, "m_contraption", asset);
            go.SetActive(true);
            return contraption;
        }

        private GDVehicleObject Car(string name, Vector3 position, GDEntrantObject owner = null)
        {
            // Defaults the owner to m_player, so a car sides with the player unless another
            // entrant is passed.
            return GDVehicleTests.Vehicle(name, position, owner != null ? owner : m_player);
        }

        private static SplineComponent Path(Vector3 end)
        {
            // A two-point spline from the world origin to end, so the path length is the magnitude
            // of end: 20 or 10 in these tests.
            SplineComponent path = new GameObject("Path").AddComponent<SplineComponent>();
            SetField(path, "m_points", new[] { Vector3.zero, end });
            return path;
        }

        [Fact]
        public void SplineTransporterCarriesAnObjectAlongItsPathAndFlingsItOut()
        {
            CountingAction started = Counter(), released = Counter();
            GDContraptionSplineTransporter asset = Asset<GDContraptionSplineTransporter>("m_baseSpeed", 20f, "m_motionConstraint", 1f, "m_initialLerpDuration", 0f,
                "m_exitSpeedMode", GDContraptionSplineTransporter.EExitSpeedMode.Custom, "m_exitSpeed", 15f,
                "m_onStartTransportation", Actions(started), "m_onStopTransportation", Actions(released));
            Contraption<GDContraptionSplineTransporterObject>(asset, Vector3.zero, 1f,
                "m_pathSpline", Path(new Vector3(0f, 0f, 20f)));
            GDVehicleObject car = Car("Car", Vector3.zero);

            // At speed 20 with no pickup blend, 33 frames put the car near the middle of the
            // 20-unit path. While carried it has FreezeProgress enabled, and the start action
            // records it as the aggressor.
            RunFrames(33);

            Assert.InRange(car.transform.position.z, 9f, 11f);
            Assert.True(car.Modifications.IsEnabled(GDModification.FreezeProgress));
            Assert.Same(car, started.Last.CurrentAggressor);
            // Sixty more frames take it past the end. It is released at (0, 0, 20), and the custom
            // exit speed of 15 is applied along the path's +z direction.
            RunFrames(60);

            AssertNear(new Vector3(0f, 0f, 20f), released.ObjectPosition);
            AssertNear(new Vector3(0f, 0f, 15f), car.GetVelocity());
        }

        [Fact]
        public void SplineTransporterBlendsToThePickupOffsetAndAHeldObjectKeepsItsFacing()
        {
            CountingAction released = Counter();
            GDContraptionSplineTransporter asset = Asset<GDContraptionSplineTransporter>("m_motionConstraint", 1f, "m_initialLerpDuration", 0.5f,
                "m_afterMotionDelay", 0.1f, "m_alignToVelocityOnExit", true, "m_onStopTransportation", Actions(released));
            Contraption<GDContraptionSplineTransporterObject>(asset, Vector3.zero, 3f, "m_pathSpline", Path(new Vector3(0f, 0f, 20f)));
            // The car starts 2 units off the path start, inside the 3-unit trigger, so the 0.5 s
            // pickup blend has to close that offset. Its 90 degree yaw makes it face +x, across
            // the path.
            GDVehicleObject car = Car("Car", new Vector3(2f, 0f, 0f));
            car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

            // The pickup blend does not leave it behind, and held at the end it keeps its facing.
            RunFrames(120);
            // Precision 1 compares after rounding to one decimal place.
            Assert.Equal(20f, released.ObjectPosition.z, 1);
            // Even with m_alignToVelocityOnExit set, its forward stays +x rather than turning
            // toward the +z travel.
            AssertNear(Vector3.right, car.transform.forward);
        }

        [Fact]
        public void SynchronisedTransporterWaitsThenStaggersTheEjections()
        {
            CountingAction moving = Counter(), stopped = Counter(), released = Counter();
            GDContraptionSplineTransporter asset = Asset<GDContraptionSplineTransporter>("m_baseSpeed", 100f, "m_synchroniseMotion", true,
                "m_startMotionDelay", 0.2f, "m_afterMotionDelay", 0.1f, "m_ejectionStaggerDelay", 0.2f,
                "m_onStartMotion", Actions(moving), "m_onStopMotion", Actions(stopped), "m_onStopTransportation", Actions(released));
            GDContraptionSplineTransporterObject tube = Contraption<GDContraptionSplineTransporterObject>(asset, Vector3.zero, 1f,
                "m_pathSpline", Path(new Vector3(0f, 0f, 10f)));
            GDVehicleObject first = Car("First", Vector3.zero);
            GDVehicleObject second = Car("Second", Vector3.zero);

            // Entered at 0.04 s, started 0.2 s later, moved 0.1 s, then held 0.1 s and 0.2 s more.
            RunFrames(12);
            // Twelve frames, 0.2 s, are still inside the start delay that began at entry, so both
            // cars wait for the shared start.
            Assert.True(tube.GetTransporter(first).IsWaitingOnSync && tube.GetTransporter(second).IsWaitingOnSync);
            RunFrames(12);
            // At 24 frames (0.4 s) both started together at about 0.24 s and covered the 10 units
            // at speed 100 by about 0.34 s. Each is still in its 0.1 s after-motion hold, so none
            // is released yet.
            Assert.Equal(new[] { 2, 2, 0 }, new[] { moving.Count, stopped.Count, released.Count });
            RunFrames(9);
            // At 33 frames (0.55 s) the first was released at about 0.44 s. The second waits an
            // extra 0.2 s stagger until about 0.64 s, so only it still has a transporter.
            Assert.Null(tube.GetTransporter(first));
            Assert.NotNull(tube.GetTransporter(second));
            RunFrames(12);
            // By 45 frames (0.75 s) the second car is out as well.
            Assert.Equal(2, released.Count);
        }

        [Fact]
        public void PressurePadPlaysPausesAndRewindsItsTimer()
        {
            CountingAction activated = Counter(), deactivated = Counter(), started = Counter(), triggered = Counter(), paused = Counter(), rewound = Counter();
            GDContraptionPressurePad asset = Asset<GDContraptionPressurePad>("m_timerPlayDuration", 0.2f, "m_timerPauseDuration", 0.1f,
                "m_timerRewindDuration", 0.2f, "m_onActivate", Actions(activated), "m_onDeactivate", Actions(deactivated),
                "m_onStartTimer", Actions(started), "m_onTriggered", Actions(triggered), "m_onPauseTimer", Actions(paused), "m_onFinishRewindTimer", Actions(rewound));
            GDContraptionPressurePadObject pad = Contraption<GDContraptionPressurePadObject>(asset, Vector3.zero, 1f);
            GDVehicleObject car = Car("Car", new Vector3(0f, 0f, 50f));
            // The car starts 50 units away, outside the 1-unit trigger, so the only activation
            // counted comes from the pad itself.
            RunFrames(3);
            Assert.Equal(1, activated.Count);

            car.transform.position = Vector3.zero;
            // Six frames on the pad play about half of the 0.2 s timer. Leaving then pauses it
            // instead of rewinding.
            RunFrames(6);
            car.transform.position = new Vector3(0f, 0f, 50f);
            RunFrames(3);
            Assert.Equal(GDContraptionPressurePadObject.ETimerState.Paused, pad.TimerState);
            car.transform.position = Vector3.zero;
            // Returning counts as a second timer start. Twelve frames finish the remaining play
            // time, so the pad triggers once.
            RunFrames(12);
            Assert.Equal(new[] { 2, 1 }, new[] { started.Count, triggered.Count });
            car.transform.position = new Vector3(0f, 0f, 50f);
            // Eighteen frames off, 0.3 s, cover the 0.1 s pause and the 0.2 s rewind. This exit
            // after triggering adds no pause, as the final count of two pauses shows.
            RunFrames(18);
            Assert.Equal(1, rewound.Count);

            // Left for good mid-play: paused, then rewound.
            car.transform.position = Vector3.zero;
            RunFrames(6);
            car.transform.position = new Vector3(0f, 0f, 50f);
            RunFrames(24);
            Assert.Equal(new[] { 2, 2 }, new[] { paused.Count, rewound.Count });

            GDContext context = pad.Context;
            context.CurrentObject = pad;
            // The deactivate action runs in the pad's own context with the pad as current object,
            // and it fires m_onDeactivate once.
            Asset<GDActionDeactivateObject>("m_objectToDeactivate", GDObjectSelectorAny.CurrentObject).Execute(ref context);
            RunFrames(2);
            Assert.Equal(1, deactivated.Count);
        }

        [Fact]
        public void StateMachineContraptionStartsWhenActivatedAndChangesStateOnRequest()
        {
            CountingAction closedEnter = Counter(), closedExit = Counter(), openEnter = Counter();
            GDStateMachineState closed = Set(new GDStateMachineState(), "m_name", "Closed", "m_onEnter", Actions(closedEnter), "m_onExit", Actions(closedExit));
            GDStateMachineState open = Set(new GDStateMachineState(), "m_name", "Open", "m_onEnter", Actions(openEnter));
            GDContraptionStateMachine asset = Asset<GDContraptionStateMachine>("m_stateMachine", Set(new GDStateMachine(), "m_states", new[] { closed, open }));
            // With m_startActive false the door stays inactive, so its state machine has no
            // current state until it is activated.
            GDContraptionStateMachineObject door = Contraption<GDContraptionStateMachineObject>(asset, Vector3.zero, 1f, "m_startActive", false);
            // A child link under the door, for the link-state action at the end to change.
            OffMeshLink offMeshLink = new GameObject("Link").AddComponent<OffMeshLink>();
            offMeshLink.transform.SetParent(door.transform, false);
            GDContext context = m_player.Context;
            context.CurrentObject = door;
            RunFrames(3);
            Assert.Null(door.CurrentState);

            // Activation enters the first listed state, Closed.
            Asset<GDActionActivateObject>("m_objectToActivate", GDObjectSelectorAny.CurrentObject).Execute(ref context);
            RunFrames(2);
            Assert.Same(closed, door.CurrentState);
            GDActionSetContraptionStateMachineState setOpen = Asset<GDActionSetContraptionStateMachineState>("m_state", "Open");
            // The target state is named by string. OnEnable is called after m_state is assigned
            // and before Execute.
            setOpen.OnEnable();
            setOpen.Execute(ref context);

            Assert.Same(open, door.CurrentState);
            // The change runs Closed's exit once. Open's enter sees the player as aggressor,
            // because the context came from m_player.
            Assert.Equal(new[] { 1, 1 }, new[] { closedEnter.Count, closedExit.Count });
            Assert.Same(m_player, openEnter.Last.CurrentAggressor);

            GDConditionObjectIsContraptionOfType isDoor = Asset<GDConditionObjectIsContraptionOfType>("m_objectToTest", GDObjectSelectorSingle.CurrentObject, "m_type", asset);
            GDConditionObjectIsContraptionOfType isOther = Asset<GDConditionObjectIsContraptionOfType>("m_objectToTest", GDObjectSelectorSingle.CurrentObject,
                "m_type", Asset<GDContraptionStateMachine>(), "m_behaviourWhenInvalid", GDConditionInvalidBehaviour.WarnAndReturnTrue);
            // The door's own asset passes the type check and a fresh state-machine asset fails. A
            // non-contraption object, the player, falls to m_behaviourWhenInvalid, which here
            // returns true.
            Assert.True(isDoor.IsFulfilledInternal(ref context));
            Assert.False(isOther.IsFulfilledInternal(ref context));
            context.CurrentObject = m_player;
            Assert.True(isOther.IsFulfilledInternal(ref context));

            context.CurrentObject = door;
            // With only a cost override given, the link ends with cost 3 and activated false.
            Asset<GDActionChangeOffMeshLinksState>("m_affectedObject", GDObjectSelectorAny.CurrentObject, "m_newCostOverride", 3f).Execute(ref context);
            Assert.False(offMeshLink.activated);
            Assert.Equal(3f, offMeshLink.costOverride);
        }

        [Fact]
        public void ObjectiveIsCarriedOffDroppedAndReturned()
        {
            GDEntrantObject rival = Spawn<GDEntrantObject>("Rival", 0, Vector3.zero);
            rival.Team = new Team(TeamManager.TeamID.TeamA);
            m_player.Team = new Team(TeamManager.TeamID.TeamB);
            // No contraption asset is used. The flag belongs to team B, the player's team, while
            // the rival is on team A.
            GDContraptionObjectiveObject flag = Contraption<GDContraptionObjectiveObject>(null, Vector3.zero, 1f, "m_team", TeamManager.TeamID.TeamB);
            // The guard is owned by the player, so it is on the flag's team. The flag starts in
            // base.
            GDVehicleObject guard = Car("Guard", Vector3.zero);
            RunFrames(3);
            Assert.Equal(GDContraptionObjectiveObject.EState.eInBase, flag.CurrentState);

            GDVehicleObject thief = Car("Thief", Vector3.zero, rival);
            // The guard is moved 50 units off before the rival's car drives to z = 10. The flag
            // follows it there as its carrier.
            guard.transform.position = new Vector3(0f, 0f, -50f);
            RunFrames(3);
            thief.transform.position = new Vector3(0f, 0f, 10f);
            RunFrames(2);
            Assert.Same(thief, flag.Carrier);
            AssertNear(new Vector3(0f, 0f, 10f), flag.transform.position);

            // Destroying the carrier leaves the flag dropped. A team-B car touching it then
            // returns it to base.
            Object.Destroy(thief.gameObject);
            RunFrames(2);
            Assert.Equal(GDContraptionObjectiveObject.EState.eDropped, flag.CurrentState);
            guard.transform.position = new Vector3(0f, 0f, 10f);
            RunFrames(3);
            Assert.Equal(GDContraptionObjectiveObject.EState.eInBase, flag.CurrentState);
        }

        [Fact]
        public void BoostPadLaunchesAVehicleAlongItsArc()
        {
            GDStatePadBoosting boosting = Asset<GDStatePadBoosting>("m_onExpire", new GDActionArray(), "m_onRemoved", new GDActionArray());
            // The pad is 5 units ahead, pitched -30 degrees about x, which tilts its forward
            // upward. m_targetSpeed 20 sets the launch speed.
            GDBoostPad pad = Set(Spawn<GDBoostPad>("Pad", 0, new Vector3(0f, 0f, 5f)), "m_boostState", boosting, "m_targetSpeed", 20f);
            pad.transform.rotation = Quaternion.Euler(-30f, 0f, 0f);
            // The boost runs from a plate whose linked objects include the pad, with the car as
            // current object.
            GDObject plate = Spawn("Plate", 0, Vector3.zero);
            plate.LinkedObjects.Add(pad);
            GDVehicleObject car = Car("Car", Vector3.zero);
            // Adds a second 9.81 of downward pull for this car, which the arc check below accounts
            // for.
            car.VehiclePhysics.VehicleSimulator.getVehicleConfig().m_ExtraGravity = 9.81f;
            RunFrames(1);
            GDContext context = plate.Context;
            context.CurrentObject = car;

            Asset<GDActionBoostObject>().Execute(ref context);
            RunFrames(30);

            // The arc p0 + v0 t + g t² / 2, with g = (0, -9.81 - 9.81, 0) for this vehicle.
            Vector3 launch = 20f * (Quaternion.Euler(-30f, 0f, 0f) * Vector3.forward);
            Vector3 gravity = new Vector3(0f, -19.62f, 0f);
            // Thirty frames are 0.5 s of flight. The launch is 20 × (0, sin 30°, cos 30°) = (0,
            // 10, 17.32), so the car should be near (0, 5 − 2.45, 8.66) = (0, 2.55, 8.66).
            float t = 0.5f;
            Assert.True((launch * t + 0.5f * gravity * t * t - car.transform.position).magnitude < 0.3f, "off the arc at " + car.transform.position);
            RunFrames(40);

            // After 40 more frames the boosting state has ended. The velocity is compared with
            // launch plus one second of gravity, (0, 10 − 19.62, 17.32).
            Assert.False(car.GetGameplayComponent<GDStatesComponent>().IsStateActive(boosting));
            AssertNear(launch + gravity, car.GetVelocity());
        }

        [Fact]
        public void PlacementTransporterEasesVehiclesIntoItsSlotsByTheDeadline()
        {
            GDStatePlacementTransporter placing = Asset<GDStatePlacementTransporter>("m_duration", 1f, "m_onExpire", new GDActionArray(), "m_onRemoved", new GDActionArray());
            Transform[] slots = { new GameObject("Slot0").transform, new GameObject("Slot1").transform };
            slots[0].position = new Vector3(5f, 0f, 0f);
            slots[0].rotation = Quaternion.Euler(0f, 90f, 0f);
            slots[1].position = new Vector3(-5f, 0f, 0f);
            GDContraptionPlacementTransporterObject lift = Contraption<GDContraptionPlacementTransporterObject>(null, Vector3.zero, 2f,
                "m_slots", slots, "m_placementDuration", 0.5f, "m_placementState", placing);
            GDVehicleObject first = Car("First", Vector3.zero);
            RunFrames(4);
            double deadline;
            // After 4 frames the first car has only begun moving toward x = 5, so placement is
            // eased rather than a jump.
            Assert.InRange(first.transform.position.x, 0f, 1f);

            RunFrames(36);
            AssertNear(slots[0].position, first.transform.position);
            // The second car arrives about 0.67 s in and sits in its slot 4 frames later, well
            // short of a fresh 0.5 s ease.
            GDVehicleObject second = Car("Second", Vector3.zero);
            RunFrames(4);
            AssertNear(slots[1].position, second.transform.position);

            RunFrames(60);
            // Once every car is placed and 60 more frames pass, GetDeadline reports no pending
            // deadline.
            Assert.False(lift.GetDeadline(out deadline));
        }
    }
}
