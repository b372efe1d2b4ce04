/*
 * Tests for vehicle-related gameplay: wheel and body simulation on moving platforms,
 * spline-following locators, AI route decisions and roles, team and lead-player checks, checksums,
 * and the simple small-vehicle locator. Vehicle and Ground build physics objects in code. Each
 * test then runs frames and compares rigidbody, transform and AI state against values worked out
 * by hand. Where behaviour draws random numbers, the test seeds Random, draws the expected value
 * itself, and seeds again, so the code under test draws the same value.
 */
using AI;
using Engine;
using GameDesign;
using Gameplay;
using OnlineServices.Utility;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDVehicleTests : GameDesignTest
    {
        private readonly GDEntrantObject m_player;
        private readonly GDEntrantObject m_npc;

        public GDVehicleTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            m_npc = Spawn<GDEntrantObject>("Npc", 0, Vector3.zero);
        }

        /// <summary>
        /// A 2 x 1 x 4 car with the wheels given (node type, local position; radius 0.5).
        /// </summary>
        internal static GDVehicleObject Vehicle(string name, Vector3 position, GDEntrantObject owner, bool aiControlled = false, params object[] wheels)
        {
            // Wheels come in pairs in the params array, node type then local position, so an odd
            // count would read past the end.
            return Spawn<GDVehicleObject>(name, GDObjectType.Vehicle, position, owner, 0, go =>
            {
                // Layer 9 and the 2 x 1 x 4 box are set before the GDVehicleObject is configured.
                go.layer = 9;
                go.AddComponent<Rigidbody>();
                go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
                for (int i = 0; i < wheels.Length; i += 2)
                {
                    GameObject wheel = new GameObject(wheels[i].ToString());
                    wheel.transform.SetParent(go.transform, false);
                    wheel.transform.localPosition = (Vector3)wheels[i + 1];
                    // Mesh bounds 1 unit tall and deep give the 0.5 wheel radius. The 0.3 width is
                    // the wheel's thickness along its axle.
                    wheel.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(0.3f, 1f, 1f)) };
                    wheel.AddComponent<MeshRenderer>();
                    wheel.AddComponent<ModelNodeVerletWheel>().m_nodeType = (ModelNodeVehicle.VehicleNodeType)wheels[i];
                }
                // AI control is set through the private field, so AILogic is only present for
                // vehicles built with aiControlled true.
                SetField(go.AddComponent<GDVehicleAIComponent>(), "m_isAIControlled", aiControlled);
            });
        }

        private static GameObject Ground(Vector3 position)
        {
            // Built inactive and activated only after its collider, kinematic body and
            // moving-platform component are all in place.
            GameObject ground = Inactive("Ground");
            ground.transform.position = position;
            ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            ground.AddComponent<Rigidbody>().isKinematic = true;
            ground.AddComponent<GDMovingPlatform>();
            ground.SetActive(true);
            return ground;
        }

        private static float SteeringAngle(ModelNode wheel)
        {
            // The wheel's axle is its local right. Yawing the wheel by θ turns (1, 0, 0) into (cos
            // θ, 0, -sin θ), so atan2(-z, x) gives θ back in degrees, positive for a yaw to the
            // right.
            Vector3 axle = wheel.transform.localRotation * Vector3.right;
            return Mathf.Atan2(-axle.z, axle.x) * Mathf.Rad2Deg;
        }

        [Fact]
        public void VehicleOnAPlatformSnapshotsItsBodyAndRollsAndSteersItsWheels()
        {
            // The platform's top is 0.7 and it moves at 2 m/s along z. The car's own body is set
            // to 10 m/s along z, turning at 0.5 rad/s.
            Ground(new Vector3(0f, 0.2f, 0f)).GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 2f);
            GDVehicleObject car = Vehicle("Car", new Vector3(0f, 1f, 0f), m_player, false,
                ModelNodeVehicle.VehicleNodeType.Wheel_FL, new Vector3(-1f, 0f, 1.5f), ModelNodeVehicle.VehicleNodeType.Wheel_BL, new Vector3(-1f, 0f, -1.5f));
            Rigidbody body = car.VehiclePhysics.Rigidbody;
            body.velocity = new Vector3(0f, 0f, 10f);
            body.angularVelocity = new Vector3(0f, 0.5f, 0f);
            body.centerOfMass = new Vector3(0f, -0.5f, 0f);
            ModelNode front = car.GetModelNode("Wheel_FL");
            ModelNode back = car.GetModelNode("Wheel_BL");

            // One frame settles the car before the distance for the wheel roll is measured from
            // startZ.
            RunFrames(1);
            float startZ = car.transform.position.z;
            RunFrames(9);

            BodyState state = car.VehiclePhysics.VehicleSimulator.getBodyState();
            Assert.Equal(10f, state.m_currentSpeed, 3);
            // The stored inverse matrix must undo the current transform, taking the current
            // position back to the origin.
            AssertNear(Vector3.zero, state.m_currentInvTransform4x4.MultiplyPoint(state.m_currentPosition));
            GDContext context = car.Context;
            context.CurrentTarget = car;
            Assert.True(Asset<GDConditionObjectIsVehicleOnMovingPlatform>().IsFulfilledInternal(ref context));

            // Ground top 0.7: wheels lifted 0.2 from their rest.
            Assert.Equal(0.2f, back.transform.localPosition.y, 3);
            // The wheel diameter is 1, so one turn covers π units. Degrees rolled are distance / π
            // · 360.
            float roll = (car.transform.position.z - startZ) / Mathf.PI * 360f;
            Assert.True(Quaternion.Euler(roll, 0f, 0f) == back.transform.localRotation);
            // atan(wheel base 3 x yaw 0.5 / speed 10), eased at rate 5 for 9 frames.
            float eased = Mathf.Atan2(0.15f, 1f) * Mathf.Rad2Deg * (1f - Mathf.Exp(-5f * 9f / 60f));
            Assert.Equal(eased, SteeringAngle(front), 1);
        }

        [Fact]
        public void ABodyStepTurnsItAboutItsWorldAngularVelocity()
        {
            // Speed limits of 1 keep the zero velocity change from being clamped or treated as
            // high speed.
            BodyState state = new BodyState { m_maxSpeed = 1f, m_lowSpeedThreshold = 1f };
            Quaternion yaw = Quaternion.Euler(0f, 90f, 0f);
            state.m_currentTransform4x4 = Matrix4x4.TRS(Vector3.zero, yaw, Vector3.one);
            // π/2 rad/s about world X for 1 s is a 90° turn. It is applied in world space, so it
            // multiplies on the left of the existing 90° yaw.
            state.applyDeltaV(Vector3.zero, new Vector3(Mathf.PI / 2f, 0f, 0f), 1f);
            Assert.True(Quaternion.Euler(90f, 0f, 0f) * yaw == MatrixHelper.QuaternionFromMatrix(ref state.m_currentTransform4x4));
        }

        [Fact]
        public void SplineFollowerMovesItsObjectAlongTheSpline()
        {
            GameObject prefab = new GameObject("Rail");
            SetField(prefab.AddComponent<SplineComponent>(), "m_points", new[] { Vector3.zero, new Vector3(0f, 0f, 10f) });
            GDLocatorSplineFollower follower = Asset<GDLocatorSplineFollower>("m_splinePrefab", prefab, "m_speed", 3f);
            // The owner stands at x = 5, and the follower's path is expected to sit at the owner's
            // position.
            m_player.transform.position = new Vector3(5f, 0f, 0f);
            GDObject drone = Spawn("Drone", 0, Vector3.zero, m_player, 0, go => go.AddComponent<Rigidbody>().isKinematic = true);
            GDLocatorComponent locator = drone.gameObject.AddComponent<GDLocatorComponent>();
            // Seed, draw the start distance the follower will pick, then reseed so the follower
            // draws that same value.
            Random.InitState(3);
            float start = Random.Range(0f, prefab.GetComponent<SplineComponent>().GetLength());
            Random.InitState(3);

            locator.SetLocator(follower);
            RunFrames(60);

            // 60 frames are 1 s at speed 3. An open spline stops at its end, z = 10.
            AssertNear(new Vector3(5f, 0f, Mathf.Min(start + 3f, 10f)), drone.transform.position);
            AssertNear(new Vector3(0f, 0f, 3f), drone.GetVelocity());
        }

        [Fact]
        public void SplineFollowerRelativeToAModelNodeTurnsWithIt()
        {
            GameObject prefab = new GameObject("Loop");
            // A looped 4 x 4 square, so the follower wraps around instead of stopping.
            SetField(prefab.AddComponent<SplineComponent>(), "m_points", new[] { Vector3.zero, new Vector3(0f, 0f, 4f), new Vector3(4f, 0f, 4f), new Vector3(4f, 0f, 0f) });
            SetField(prefab.GetComponent<SplineComponent>(), "m_isLooped", true);
            GameObject turret = new GameObject("Turret");
            turret.transform.SetParent(m_player.transform, false);
            turret.transform.localPosition = new Vector3(0f, 2f, 0f);
            turret.AddComponent<ModelNode>();
            // The player is yawed 90° at the origin, so the turret sits at world (0, 2, 0) and the
            // spline is turned with it.
            m_player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            GDLocatorSplineFollower follower = Asset<GDLocatorSplineFollower>("m_splinePrefab", prefab, "m_speed", 2f,
                "m_transformType", GDTransformType.Relative, "m_modelNode", "Turret");
            GDLocatorInstance instance = follower.CreateInstance();
            instance.Initialise(m_npc);
            GDContext context = m_player.Context;
            SplineComponent spline = prefab.GetComponent<SplineComponent>();

            // One update and a reset put the follower on the spline before its pose is read.
            Assert.True(instance.Update());
            instance.Reset();
            bool valid;
            GenericTransform pose = instance.GetTransform(ref context, out valid);
            Vector3 velocity = instance.GetVelocity(ref context, out valid);

            // Undo the turret's offset and 90° yaw to bring the pose back into the spline's own
            // frame.
            Vector3 local = Quaternion.Euler(0f, -90f, 0f) * (pose.Position - new Vector3(0f, 2f, 0f));
            float nearest = float.MaxValue;
            // Sampling every 0.01 along the spline finds the closest point. A pose on the spline
            // lies within the tolerance of some sample.
            for (float d = 0f; d < spline.GetLength(); d += 0.01f)
            {
                nearest = Mathf.Min(nearest, (spline.GetPosition(d) - local).magnitude);
            }
            Assert.True(nearest < 0.02f);
            Assert.Equal(2f, velocity.magnitude, 3);
        }

        [Fact]
        public void SplineDecisionsPickWeightedRoutesForAIVehicles()
        {
            AISplineComponent left = new GameObject("Left").AddComponent<AISplineComponent>();
            AISplineComponent right = new GameObject("Right").AddComponent<AISplineComponent>();
            SetField(left, "m_routeTag", "Shortcut");
            GameObject branch = Inactive("Branch");
            branch.AddComponent<SphereCollider>().isTrigger = true;
            SplineDecisionComponent decision = branch.AddComponent<SplineDecisionComponent>();
            // Weights 3 and 1 give a total of 4. A roll below 1 picks the left route.
            decision.m_weightedSplines = new[]
            {
                new SplineDecisionComponent.WeightedSpline { m_spline = right, m_weight = 3f },
                new SplineDecisionComponent.WeightedSpline { m_spline = left, m_weight = 1f },
            };
            branch.SetActive(true);
            // Blocks the "Shortcut" tag, which only the left spline carries, on the decision named
            // "Branch".
            GDActionChangeSplineDecision change = Asset<GDActionChangeSplineDecision>("m_decisionName", "Branch",
                "m_blockedRoutes", new[] { "Shortcut" }, "m_openedRoutes", new string[0]);
            GDContext context = m_npc.Context;

            // Seed, draw the expected roll, and reseed so the first AI car makes the same roll at
            // the branch.
            Random.InitState(11);
            float roll = Random.Range(0f, 4f);
            Random.InitState(11);
            GDVehicleObject first = Vehicle("First", Vector3.zero, m_npc, true);
            GDVehicleObject player = Vehicle("PlayerCar", Vector3.zero, m_player);
            RunFrames(2);
            change.Execute(ref context);
            // This car is created after the left route was blocked, so it can only get the right
            // one.
            GDVehicleObject second = Vehicle("Second", Vector3.zero, m_npc, true);
            RunFrames(2);

            Assert.Same(roll < 1f ? left : right, ((VehicleAILogicRace)first.VehicleAI.AILogic).CurrentSpline);
            // The player car was built without AI control, so it has no AI logic.
            Assert.Null(player.VehicleAI.AILogic);
            Assert.Same(right, ((VehicleAILogicRace)second.VehicleAI.AILogic).CurrentSpline);
        }

        [Fact]
        public void AIActionsSetFleeingRolesAndTheListsTheAIKeeps()
        {
            AIManager manager = AIManager.Instance();
            // All four NPCs are on team A, with cars along z at 0, 10, 20 and 30. Only the enemy
            // flag gets team B.
            manager.GameMode = EGameMode.CaptureTheFlag;
            GDEntrantObject[] npcs = new GDEntrantObject[4];
            GDVehicleObject[] cars = new GDVehicleObject[4];
            for (int i = 0; i < 4; i++)
            {
                npcs[i] = Spawn<GDEntrantObject>("Npc" + i, 0, Vector3.zero);
                npcs[i].Team = new Team(TeamManager.TeamID.TeamA);
                cars[i] = Vehicle("Npc" + i + "Car", new Vector3(0f, 0f, 10f * i), npcs[i], true);
            }
            GDContraptionObjectiveObject ownFlag = Spawn<GDContraptionObjectiveObject>("FlagA", 0, new Vector3(0f, 0f, -100f));
            GDContraptionObjectiveObject enemyFlag = Spawn<GDContraptionObjectiveObject>("FlagB", 0, new Vector3(0f, 0f, 100f));
            SetField(enemyFlag, "m_team", TeamManager.TeamID.TeamB);
            GDContext context = cars[0].Context;

            // Each role action runs from a different car's context. The checks then read roles on
            // other cars of the team.
            Asset<GDActionSetCTFRole>("m_roleToApply", AIManager.CTFRole.Offensive).Execute(ref context);
            Assert.Equal(AIManager.CTFRole.Neutral, cars[3].VehicleAI.CTFRole);
            context = cars[2].Context;
            Asset<GDActionSetCTFRole>("m_roleToApply", AIManager.CTFRole.Defensive).Execute(ref context);
            Assert.Equal(AIManager.CTFRole.Offensive, cars[3].VehicleAI.CTFRole);
            context = cars[1].Context;
            Asset<GDActionSetCTFRole>("m_roleToApply", AIManager.CTFRole.Offensive).Execute(ref context);
            Assert.Equal(AIManager.CTFRole.Defensive, cars[0].VehicleAI.CTFRole);
            Assert.Same(ownFlag, manager.GetFlagInformationForVehicle(cars[1], false).Flag);

            // No state is set, so the default one is applied, and it may not be overwritten. That
            // is why the roaming switch at 785 does not take.
            GDActionApplyAIState flee = Asset<GDActionApplyAIState>("m_affectedObject", GDObjectSelectorAny.CurrentTarget, "m_canStateBeOverwritten", false);
            GDActionApplyAIState back = Asset<GDActionApplyAIState>("m_affectedObject", GDObjectSelectorAny.CurrentTarget, "m_state", GDActionApplyAIState.AIStates.ReturnToPreviousState);
            VehicleAILogicBattle logic = (VehicleAILogicBattle)cars[0].VehicleAI.AILogic;
            VehicleAILocomotionState roaming = logic.LocomotionState;
            context.CurrentTarget = cars[0];
            flee.Execute(ref context);
            logic.ChangeLocomotionState(roaming, false);
            Assert.Same(logic.LocStateFleeing, logic.LocomotionState);
            // ReturnToPreviousState restores the roaming state held before the flee.
            back.Execute(ref context);
            Assert.Same(roaming, logic.LocomotionState);

            context = cars[1].Context;
            // Both actions mark the context's own car, which the AI manager then reports as
            // avoided and ignored.
            Asset<GDActionSetShouldBeAvoidedByAI>().Execute(ref context);
            Asset<GDActionSetShouldBeIgnoredByAI>().Execute(ref context);
            Assert.True(manager.ShouldBeAvoided(cars[1]) && manager.ShouldBeIgnored(cars[1]));
        }

        [Fact]
        public void LeadPlayerTeamFilterAndVehicleChecksum()
        {
            GDVehicleObject npcCar = Vehicle("NpcCar", Vector3.zero, m_npc, true);
            GDVehicleObject playerCar = Vehicle("PlayerCar", Vector3.zero, m_player);
            m_player.Team = new Team(TeamManager.TeamID.TeamB);
            GDConditionObjectIsLeadPlayer lead = Asset<GDConditionObjectIsLeadPlayer>();
            GDObjectFilterVehicleByTeam teamB = Asset<GDObjectFilterVehicleByTeam>("m_teamFilter", TeamManager.TeamID.TeamB);
            GDContext context = npcCar.Context;

            context.CurrentTarget = playerCar;
            // Evaluated from the NPC car's context, with the player's car as the target.
            Assert.True(lead.IsFulfilledInternal(ref context));
            Assert.True(teamB.TestObject(playerCar, null));

            SDBMHash light = new SDBMHash(), heavy = new SDBMHash();
            // Only the max health differs between the two vehicles, so the hashes can only diverge
            // through the health data.
            Asset<GDVehicle>("m_health", Asset<GDHealth>("m_maxHealth", 80f)).AppendToChecksum(light);
            Asset<GDVehicle>("m_health", Asset<GDHealth>("m_maxHealth", 200f)).AppendToChecksum(heavy);
            Assert.NotEqual(light.Hash(), heavy.Hash());
        }

        [Fact]
        public void SmallVehicleLocatorTurnsByHeldKeyAndRidesForward()
        {
            // A persona with keyboard input, so the pressed arrow key reaches the locator as a
            // turn.
            Player.Persona persona = new Player.Persona(new Player.PlatformID("1001"), true, -1);
            persona.InputCollector.AddInputProvider(new KeyboardWin(), false);
            m_player.Persona = persona;
            var locator = Asset<GDLocatorSimpleVehicle>("m_maxAngularSpeed", 90f, "m_forwardSpeed", 5f);
            GDObject car = Spawn("RcCar", GDObjectType.Deployable, Vector3.zero, m_player, 0, go => go.AddComponent<Rigidbody>());
            car.gameObject.AddComponent<GDLocatorComponent>().SetLocator(locator);
            Rigidbody body = car.GetRigidBody();

            Input.PressKey(KeyCode.RightArrow);
            RunFrames(2);
            Input.ReleaseKey(KeyCode.RightArrow);

            // Holding right turns at the full 90°/s, in radians. The car rides forward at 5 along
            // its current heading.
            Assert.Equal(90f * Mathf.Deg2Rad, body.angularVelocity.y, 3);
            Assert.Equal(5f, body.velocity.magnitude, 3);
            AssertNear(5f * (body.rotation * Vector3.forward), body.velocity);
        }

        [Fact]
        public void ARemoteSmallVehicleBanksByItsTurnRate()
        {
            // The spawned car turns at 45°/s and has a Hull model node to bank.
            GDObject car = Spawn("RcCar", GDObjectType.Deployable, Vector3.zero, m_player, 0, go =>
            {
                go.AddComponent<Rigidbody>().angularVelocity = new Vector3(0, 45f * Mathf.Deg2Rad, 0);
                GameObject hull = new GameObject("Hull");
                hull.transform.SetParent(go.transform, false);
                hull.AddComponent<ModelNode>();
                go.GetComponent<GDObject>().Configure(GDObjectType.Deployable, false);
            });
            car.gameObject.AddComponent<GDLocatorComponent>().SetLocator(Asset<GDLocatorSimpleVehicle>("m_bankingNodeName", "Hull", "m_maxBankingAngle", 20f));

            RunFrames(30);
            // After 30 frames the hull is expected to bank -10° about its forward axis, half the
            // 20° limit.
            AssertNear(Quaternion.Euler(0, 0, -10f) * Vector3.right, car.transform.Find("Hull").localRotation * Vector3.right);
        }

        [Fact]
        public void SmallVehicleLocatorIsCarriedByTheMovingPlatformItRestsOn()
        {
            m_player.Persona = new Player.Persona(new Player.PlatformID("1001"), true, -1);
            // The ferry's top is at -0.5. The car's sphere bottom at -0.7 starts resting in it.
            // The ferry moves at 2 m/s along x.
            Spawn<GDMovingPlatform>("Ferry", 0, new Vector3(0, -1, 0), null, 0, go =>
            {
                go.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.GetComponent<Rigidbody>().velocity = new Vector3(2, 0, 0);
            });
            GDObject car = Spawn("RcCar", GDObjectType.Deployable, new Vector3(0, -0.2f, 0), m_player, 0, go => { go.AddComponent<Rigidbody>(); go.AddComponent<SphereCollider>().radius = 0.5f; });
            car.gameObject.AddComponent<GDLocatorComponent>().SetLocator(Asset<GDLocatorSimpleVehicle>("m_forwardSpeed", 5f));

            RunFrames(5);

            // The platform's motion is added to the car's own forward speed of 5.
            AssertNear(new Vector3(2, 0, 5), car.GetRigidBody().velocity);
        }
    }
}
