/*
 * Checks game-design conditions against a small running scene: the player at the origin owning Car
 * at the origin and the kill-marker Mine at x = 1, and a rival at x = 20 owning RivalCar at x = 3
 * and FarCar at x = 50. Conditions are built as assets and asked through AreFulfilled or
 * IsFulfilledInternal, mostly with Car's context, and some write registers on Car. One frame is
 * run after spawning, as is done again after moving an object, before area queries are asked.
 */
using System.Collections.Generic;
using GameDesign;
using Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDConditionTests : GameDesignTest
    {
        private readonly GDEntrantObject m_player;
        private readonly GDEntrantObject m_rival;
        private readonly GDObject m_car;
        private readonly GDObject m_rivalCar;
        private readonly GDObject m_mine;

        public GDConditionTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            m_rival = Spawn<GDEntrantObject>("Rival", 0, new Vector3(20, 0, 0));
            m_car = Spawn("Car", GDObjectType.Vehicle, Vector3.zero, m_player);
            m_rivalCar = Spawn("RivalCar", GDObjectType.Vehicle, new Vector3(3, 0, 0), m_rival);
            m_mine = Spawn("Mine", GDObjectType.Deployable, new Vector3(1, 0, 0), m_player, GDObjectCategory.KillMarker);
            Spawn("FarCar", GDObjectType.Vehicle, new Vector3(50, 0, 0), m_rival);
            RunFrames(1);
        }

        /// <summary>
        /// Car's context aimed at a target; a null target tests conditions with nothing to act on.
        /// </summary>
        private GDContext CarTargeting(GDObject target)
        {
            GDContext context = m_car.Context;
            context.CurrentTarget = target;
            return context;
        }

        [Fact]
        public void ConditionsAnswerFromTheObjectsOfTheRunningGame()
        {
            GDConditionArray conditions = Conditions(
                Asset<GDConditionFindTargets>("m_centerOn", GDObjectSelectorSingle.CurrentTarget, "m_AOE", GDShape.CreateSphere(Vector3.zero, 5),
                    "m_conditionForEachTarget", Conditions(Asset<GDConditionObjectType>("m_withObject", GDObjectSelectorSingle.Owner, "m_andHasRelation", GDObjectRelationship.Enemy))),
                Asset<GDConditionFindVehicleCount>("m_centerOn", GDObjectSelectorSingle.CurrentTarget, "m_AOE", GDShape.CreateSphere(Vector3.zero, 5),
                    "m_count", 2, "m_targetCountIs", GDComparator.EqualTo, "m_storeValueInRegister", "VehiclesNear"),
                Asset<GDConditionHasActiveKillMarker>("m_objectToTest", GDObjectSelectorSingle.Owner));
            GDContext context = CarTargeting(m_rivalCar);

            // Traced: the sphere of radius 5 around RivalCar at x = 3 holds the vehicles Car and
            // RivalCar, FarCar being 47 away, so the count is 2 and EqualTo 2 holds; the player
            // owns the mine, an active kill marker.
            Assert.True(conditions.AreFulfilled(ref context));
            Assert.Equal(2, m_car.GetRegisterValue("VehiclesNear"));

            // At x = 30 only RivalCar itself is within 5 (Car is 30 away, FarCar 20), so the count
            // written to Car's register drops to 1 and EqualTo 2 fails.
            m_rivalCar.transform.position = new Vector3(30, 0, 0);
            RunFrames(1);
            Assert.False(conditions.AreFulfilled(ref context));
            Assert.Equal(1, m_car.GetRegisterValue("VehiclesNear"));
        }

        [Fact]
        public void EachComparatorComparesTheFilteredCountWithTheValue()
        {
            GDContext context = m_player.Context;
            GDComparator[] comparators = { GDComparator.EqualTo, GDComparator.NotEqualTo, GDComparator.GreaterThan, GDComparator.LessThan, GDComparator.GreaterOrEqualTo, GDComparator.LessOrEqualTo };
            // With the mine as the player's one kill marker, each comparator compares 1 with 0: 1
            // == 0, 1 != 0, 1 > 0, 1 < 0, 1 >= 0 and 1 <= 0 give false, true, true, false, true,
            // false.
            bool[] withOne = { false, true, true, false, true, false };
            GDObjectFilter killMarkers = Asset<GDObjectFilterCategory>("m_keepCategories", GDObjectCategory.KillMarker);

            for (int i = 0; i < comparators.Length; i++)
            {
                Assert.Equal(withOne[i], Asset<GDConditionObjectCount>("m_targetCountIs", comparators[i], "m_count", 0, "m_filter", killMarkers).IsFulfilledInternal(ref context));
            }
            // Unfiltered, the count is 2, matching the player's two owned objects, Car and Mine.
            Assert.True(Asset<GDConditionObjectCount>("m_targetCountIs", GDComparator.EqualTo, "m_count", 2).IsFulfilledInternal(ref context));
        }

        [Fact]
        public void FindTargetsJoinsTheTargetsWithOrAndAndAndRestoresTheContext()
        {
            // A Destroyed status check, which fails for the active objects here, used as a failing
            // global or per-target condition.
            GDConditionArray fails = Conditions(Asset<GDConditionObjectStatus>("m_status", GDObjectStatus.Destroyed));
            List<GDObject> callerTargets = new List<GDObject>();
            GDContext context = CarTargeting(m_rivalCar);
            context.Targets = callerTargets;
            // Offset 40 along -z, away from every object here, so this sphere holds no targets.
            GDShape empty = GDShape.CreateSphere(new Vector3(0, 0, -40), 0.5f);
            GDShape aroundTarget = GDShape.CreateSphere(Vector3.zero, 5);

            // With no targets, Or gives false and And gives true.
            Assert.False(Asset<GDConditionFindTargets>("m_centerOn", GDObjectSelectorSingle.CurrentAggressor, "m_AOE", empty, "m_operator", GDConditionFindTargets.Operator.Or, "m_globalCondition", fails).IsFulfilledInternal(ref context));
            Assert.True(Asset<GDConditionFindTargets>("m_centerOn", GDObjectSelectorSingle.CurrentAggressor, "m_AOE", empty, "m_operator", GDConditionFindTargets.Operator.And).IsFulfilledInternal(ref context));
            // Around RivalCar, And fails if the global check fails or if the check fails for any
            // target; with Or, targets passing their per-target status check are enough even
            // though the global check fails.
            Assert.False(Asset<GDConditionFindTargets>("m_AOE", aroundTarget, "m_operator", GDConditionFindTargets.Operator.And, "m_globalCondition", fails).IsFulfilledInternal(ref context));
            Assert.False(Asset<GDConditionFindTargets>("m_AOE", aroundTarget, "m_operator", GDConditionFindTargets.Operator.And, "m_conditionForEachTarget", fails).IsFulfilledInternal(ref context));
            Assert.True(Asset<GDConditionFindTargets>("m_AOE", aroundTarget, "m_operator", GDConditionFindTargets.Operator.Or, "m_globalCondition", fails, "m_conditionForEachTarget", Conditions(Asset<GDConditionObjectStatus>())).IsFulfilledInternal(ref context));
            // The condition must hand back the caller's own Targets list and CurrentTarget after
            // running.
            Assert.Same(callerTargets, context.Targets);
            Assert.Same(m_rivalCar, context.CurrentTarget);
        }

        [Fact]
        public void FindTargetCountCompareWorksTheCountsBeforeComparing()
        {
            // One equation, doubling the near shape's count; the compare reads this same array, so
            // the change made to it later applies too.
            GDOperatorArray doubled = new GDOperatorArray(1);
            doubled[0] = new GDOperatorArray.Equation { m_operator = GDOperatorType.Multiply, m_value = 2 };
            GDConditionFindTargetCountCompare.ShapeCompare near = new GDConditionFindTargetCountCompare.ShapeCompare { m_centerOn = GDObjectSelectorSingle.Owner, m_AOE = GDShape.CreateSphere(Vector3.zero, 5), m_countOperators = doubled };
            GDConditionFindTargetCountCompare.ShapeCompare all = new GDConditionFindTargetCountCompare.ShapeCompare { m_centerOn = GDObjectSelectorSingle.Owner, m_AOE = GDShape.CreateSphere(Vector3.zero, 100), m_countOperators = new GDOperatorArray(0) };
            GDContext context = CarTargeting(null);

            // Near the player: the car, the rival's car and the mine, doubled to 6; in all: 4, less 6.
            GDConditionFindTargetCountCompare compare = Asset<GDConditionFindTargetCountCompare>("m_shape01Count", near, "m_shape02Count", all, "m_byShape01Count", GDOperatorType.Subtract);
            Assert.True(compare.IsFulfilledInternal(ref context));
            // EqualTo with no operator compares 6 with the unchanged 4, so it fails.
            SetField(compare, "m_is", GDComparator.EqualTo);
            SetField(compare, "m_byShape01Count", GDOperatorType.None);
            Assert.False(compare.IsFulfilledInternal(ref context));
            // Three divided by 1.5 is 2, and 4 less 2 is 2 as well.
            SetField(compare, "m_byShape01Count", GDOperatorType.Subtract);
            doubled[0] = new GDOperatorArray.Equation { m_operator = GDOperatorType.Divide, m_value = 1.5f };
            Assert.True(compare.IsFulfilledInternal(ref context));
        }

        [Fact]
        public void AMissingObjectAnswersByTheInvalidBehaviour()
        {
            GDContext context = CarTargeting(null);
            // With no target the object is missing, and the invalid behaviour alone decides the
            // answer.
            Assert.True(Asset<GDConditionObjectType>("m_behaviourWhenInvalid", GDConditionInvalidBehaviour.IgnoreAndReturnTrue).IsFulfilledInternal(ref context));
            Assert.False(Asset<GDConditionObjectType>("m_behaviourWhenInvalid", GDConditionInvalidBehaviour.WarnAndReturnFalse).IsFulfilledInternal(ref context));
            context.CurrentTarget = m_mine;
            Assert.True(Asset<GDConditionObjectType>("m_behaviourWhenInvalid", GDConditionInvalidBehaviour.WarnAndReturnTrue).IsFulfilledInternal(ref context));
            Assert.False(Asset<GDConditionObjectType>().IsFulfilledInternal(ref context));
        }

        [Fact]
        public void ObjectConditionsReadStatusCategoryFlagsControlAndRange()
        {
            GDContext context = CarTargeting(m_rivalCar);

            // The default status check holds for the active RivalCar and fails once its status is
            // Teleporting.
            Assert.True(Asset<GDConditionObjectStatus>().IsFulfilledInternal(ref context));
            SetField(m_rivalCar, "m_status", GDObjectStatus.Teleporting);
            Assert.False(Asset<GDConditionObjectStatus>().IsFulfilledInternal(ref context));

            // The default flag check is false while the context has no flags and true once
            // CriticalHit is set.
            Assert.False(Asset<GDConditionFlagSet>().IsFulfilledInternal(ref context));
            context.Flags = GDContextFlag.CriticalHit;
            Assert.True(Asset<GDConditionFlagSet>().IsFulfilledInternal(ref context));

            context.CurrentTarget = m_mine;
            // Categories match on any shared flag: the mine, a KillMarker, passes KillMarker |
            // Hazard but not Hazard alone.
            Assert.True(Asset<GDConditionObjectCategory>("m_isOfCategory", GDObjectCategory.KillMarker | GDObjectCategory.Hazard).IsFulfilledInternal(ref context));
            Assert.False(Asset<GDConditionObjectCategory>("m_isOfCategory", GDObjectCategory.Hazard).IsFulfilledInternal(ref context));

            Assert.True(Asset<GDConditionObjectIsLocallyControlled>().IsFulfilledInternal(ref context));
            SetField(m_mine, "m_isLocallyControlled", false);
            Assert.False(Asset<GDConditionObjectIsLocallyControlled>().IsFulfilledInternal(ref context));

            // The range is strict.
            context.CurrentTarget = m_rivalCar;
            // RivalCar is exactly 3 from the player at the origin, so a range of 3.0 fails and
            // 3.01 passes.
            Assert.False(Asset<GDConditionRangeCheck>("m_referenceObject", GDObjectSelectorSingle.Owner, "m_range", 3.0f).IsFulfilledInternal(ref context));
            Assert.True(Asset<GDConditionRangeCheck>("m_referenceObject", GDObjectSelectorSingle.Owner, "m_range", 3.01f).IsFulfilledInternal(ref context));
            Assert.False(Asset<GDConditionRangeCheck>("m_referenceObject", GDObjectSelectorSingle.CurrentAggressor, "m_range", 100.0f).IsFulfilledInternal(ref context));
        }

        [Fact]
        public void AssistsCountTheStatesAppliedToTheVictimSinceItsLastDeath()
        {
            // A full vehicle for the rival at z = 8, given a frame before the state is applied.
            GDVehicleObject rivalVehicle = GDVehicleTests.Vehicle("RivalVehicle", new Vector3(0, 0, 8), m_rival);
            RunFrames(1);
            GDContext hit = CarTargeting(rivalVehicle);
            // Car applies a timed 5 s state to the rival vehicle, which counts as an assist for
            // Car's owner on that victim; the reverse direction, with no state applied, has none.
            Asset<GDActionApplyState>("m_affectedObject", GDObjectSelectorAny.CurrentTarget, "m_state", Asset<GDStateTimed>("m_duration", 5f, "m_onExpire", new GDActionArray(), "m_onRemoved", new GDActionArray())).Execute(ref hit);
            GDConditionHasAssist assist = Asset<GDConditionHasAssist>("m_withObject", GDObjectSelectorSingle.Owner);
            GDContext reverse = rivalVehicle.Context;
            reverse.CurrentTarget = m_car;

            Assert.True(assist.IsFulfilledInternal(ref hit));
            Assert.False(assist.IsFulfilledInternal(ref reverse));

            // Destroying the victim and respawning one for the same rival clears the count: states
            // from before the death no longer give an assist.
            rivalVehicle.SetStatus(GDObjectStatus.Destroyed, ref hit);
            GDContext respawned = CarTargeting(GDVehicleTests.Vehicle("Respawned", new Vector3(0, 0, 8), m_rival));
            RunFrames(1);
            Assert.False(assist.IsFulfilledInternal(ref respawned));
        }

        [Fact]
        public void RaceModeTestsOnlyTheFlaggedPartsOfTheMatchSetup()
        {
            LevelLoadingContext match = LevelLoadingContext.Instance();
            // The match is CaptureTheFlag in a Quick lobby; each check looks only at the parts its
            // test flags turn on.
            match.GameMode = EGameMode.CaptureTheFlag;
            match.LobbyType = ELobbyType.Quick;
            GDContext context = m_player.Context;

            Assert.True(Asset<GDConditionRaceMode>("m_gameMode", EGameMode.CaptureTheFlag, "m_testArchetype", true).IsFulfilledInternal(ref context));
            Assert.False(Asset<GDConditionRaceMode>("m_gameMode", EGameMode.Race).IsFulfilledInternal(ref context));
            // With the game mode not tested and the lobby type tested, the lobby type left at its
            // default does not match Quick, so the check fails.
            Assert.False(Asset<GDConditionRaceMode>("m_testGameMode", false, "m_testLobbyType", true).IsFulfilledInternal(ref context));
        }
    }
}
