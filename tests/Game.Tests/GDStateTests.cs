/*
 * Tests for gameplay states applied to objects and run through their lifetimes: timed, refreshed,
 * stacked, linked, blinking, lingering, removed by type, and proxied. Each test spawns three
 * objects, applies states either directly through ActivateState or through action assets executed
 * with a context, and advances frames. It then checks activity, modifications, aggressors, and how
 * often the CountingAction callbacks fired.
 */
using GameDesign;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDStateTests : GameDesignTest
    {
        private readonly GDObject m_car;
        private readonly GDObject m_rivalCar;
        private readonly GDObject m_mine;

        /// <summary>
        /// The rival's car and the player's mine give each test a second target and a second
        /// source, owned by a different entrant and by the same one.
        /// </summary>
        public GDStateTests()
        {
            GDEntrantObject player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            GDEntrantObject rival = Spawn<GDEntrantObject>("Rival", 0, new Vector3(20, 0, 0));
            m_car = Spawn("Car", GDObjectType.Vehicle, Vector3.zero, player);
            m_rivalCar = Spawn("RivalCar", GDObjectType.Vehicle, new Vector3(3, 0, 0), rival);
            m_mine = Spawn("Mine", GDObjectType.Deployable, new Vector3(1, 0, 0), player);
        }

        /// <summary>
        /// Wraps one modification and its value in a one-item array, the shape the state assets
        /// store.
        /// </summary>
        private static GDModificationValueArray Modification(GDModification modification, float value)
        {
            return Items<GDModificationValueArray>(Set(new GDModificationValue(), "m_modification", modification, "m_value", value));
        }

        /// <summary>
        /// The extra fields are set after the duration and the empty expire and removed lists, so a
        /// test can replace those lists with counters.
        /// </summary>
        private static GDStateTimed Timed(float duration, params object[] fields)
        {
            return Set(Asset<GDStateTimed>("m_duration", duration, "m_onExpire", new GDActionArray(), "m_onRemoved", new GDActionArray()), fields);
        }

        /// <summary>
        /// A copy of the source's context is passed, so its aggressor details come from the source.
        /// The null callbacks mean nothing is notified on apply or stop.
        /// </summary>
        private static void Apply(GDState state, GDObject source, GDObject target, GDRemoteAffectMode mode = GDConstants.DefaultRemoteAffectMode)
        {
            GDContext context = source.Context;
            target.ActivateState(state, mode, ref context, null, null);
        }

        private static GDStatesComponent States(GDObject obj)
        {
            return obj.GetGameplayComponent<GDStatesComponent>();
        }

        [Fact]
        public void TimedStateAppliedByAnActionRunsItsCourse()
        {
            CountingAction activated = Counter(), ticks = Counter(), expired = Counter(), removed = Counter(), applied = Counter(), stops = Counter(), steps = Counter();
            // 0.55 s with a tick every 0.1 s. The firing rate doubles only while the state is
            // active.
            GDStateTimed state = Timed(0.55f, "m_onActivate", Actions(activated), "m_onTick", Actions(ticks), "m_onExpire", Actions(expired), "m_onRemoved", Actions(removed),
                "m_onPhysicsTick", Items<GDPhysicalActionArray>(steps), "m_modifications", Modification(GDModification.FiringRateMultiplier, 2.0f));
            GDActionApplyState action = Asset<GDActionApplyState>("m_affectedObject", GDObjectSelectorAny.CurrentTarget, "m_state", state,
                "m_onStateApplied", applied, "m_onStateStops", stops);
            GDContext context = m_car.Context;
            context.CurrentTarget = m_rivalCar;

            // The action applies the state to the context's current target, the rival car, with
            // the car as aggressor.
            action.Execute(ref context);

            float multiplier;
            Assert.True(m_rivalCar.Modifications.IsEnabled(GDModification.FiringRateMultiplier, out multiplier));
            Assert.Equal(2.0f, multiplier);
            Assert.Same(m_car, activated.Last.CurrentAggressor);
            Assert.Same(m_rivalCar, applied.Last.CurrentTarget);

            // Ticks every tenth of a second while active.
            RunFrames(27);
            Assert.Equal(5, ticks.Count);
            int stepsWhileActive = steps.Count;
            // Physics ticks depend on the fixed step, not on frames, so only a range is asserted.
            Assert.InRange(stepsWhileActive, 20, 30);
            // 47 frames are about 0.78 s, past the 0.55 s duration. Exactly one more tick fires
            // before the end.
            RunFrames(20);
            Assert.False(States(m_rivalCar).IsStateActive(state));
            Assert.Equal(6, ticks.Count);
            Assert.InRange(steps.Count - stepsWhileActive, 1, 8);
            // Running out fires onExpire and the action's stop callback, but not onRemoved.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { expired.Count, removed.Count, stops.Count });
            Assert.False(m_rivalCar.Modifications.IsEnabled(GDModification.FiringRateMultiplier));
        }

        [Fact]
        public void ActiveStatesAreRefreshedAndKeepOrRestartTheirTime()
        {
            CountingAction refreshed = Counter(), activated = Counter();
            GDStateTimed restarting = Timed(0.5f, "m_onRefresh", Actions(refreshed), "m_onActivate", Actions(activated));
            // Both states last 0.5 s. One restarts its time when reapplied, the other keeps its
            // current end.
            GDStateTimed keeping = Timed(0.5f, "m_refreshBehaviour", GDStateTimed.ERefreshMode.KeepCurrentDuration);
            Apply(restarting, m_car, m_rivalCar);
            Apply(keeping, m_car, m_rivalCar);
            RunFrames(20);

            // The reapply happens at about 0.33 s, from the mine instead of the car.
            Apply(restarting, m_mine, m_rivalCar);
            Apply(keeping, m_mine, m_rivalCar);

            GDStateInstance instance = States(m_rivalCar).GetStateInstance(restarting);
            // A reapply refreshes the state rather than activating it again. The new source only
            // becomes the last aggressor, and the aggressor list stays as it was.
            Assert.Equal(new[] { 1, 1 }, new[] { activated.Count, refreshed.Count });
            Assert.Same(m_mine, instance.LastAggressor);
            Assert.Equal(new[] { m_car }, instance.AggressorList);
            // Now at about 0.67 s: the restarted state runs until about 0.83 s, while the kept one
            // ended at 0.5 s.
            RunFrames(20);
            Assert.True(States(m_rivalCar).IsStateActive(restarting));
            Assert.False(States(m_rivalCar).IsStateActive(keeping));
        }

        [Fact]
        public void StacksCountOncePerSourceUpToTheLimitAndTheStateEndsWithNoneLeft()
        {
            // At most two stacks, and one per source. The four applications come from the car
            // twice, the mine, and the rival car.
            GDStateStack state = Asset<GDStateStack>("m_duration", 0.25f, "m_maxStacks", 2, "m_oneStackPerSource", true);
            // This state allows no stacks at all, so its application must not leave it active.
            GDStateStack refused = Asset<GDStateStack>("m_duration", 0.25f, "m_maxStacks", 0, "m_sharedTimer", true);
            GDObject[] sources = { m_car, m_car, m_mine, m_rivalCar };
            foreach (GDObject source in sources)
            {
                Apply(state, source, m_rivalCar);
            }
            Apply(refused, m_car, m_rivalCar);

            GDStateStackInstance instance = (GDStateStackInstance)States(m_rivalCar).GetStateInstance(state);
            // The second car application is refused as a repeat source, and the rival car's as
            // over the limit. That leaves the car and the mine.
            Assert.Equal(2, instance.StackCount);
            Assert.Equal(new[] { m_car, m_mine }, instance.AggressorList);
            // 20 frames are about 0.33 s, past the 0.25 s stack duration. The state ends with no
            // stacks left, and the refused one never starts or throws.
            RunFrames(20);
            Assert.False(States(m_rivalCar).IsStateActive(state) || States(m_rivalCar).IsStateActive(refused));
            Assert.DoesNotContain(Log, line => line.StartsWith("Exception"));
        }

        [Fact]
        public void LinkedStatesEndTogether()
        {
            // Master and slave refer to each other. The master side is applied to the current
            // object and the slave to the current target.
            GDStateLinkedMaster master = Asset<GDStateLinkedMaster>();
            GDStateLinkedSlave slave = Asset<GDStateLinkedSlave>("m_masterState", master);
            SetField(master, "m_slaveState", slave);
            GDActionApplyLinkedState link = Asset<GDActionApplyLinkedState>("m_state", master);
            GDActionRemoveState removeSlave = Asset<GDActionRemoveState>("m_state", slave);
            GDActionRemoveState removeMaster = Asset<GDActionRemoveState>("m_state", master);
            GDContext carContext = m_car.Context;
            carContext.CurrentTarget = m_rivalCar;
            carContext.CurrentObject = m_car;
            GDContext rivalContext = m_rivalCar.Context;
            rivalContext.CurrentObject = m_rivalCar;

            link.Execute(ref carContext);
            Assert.True(States(m_car).IsStateActive(master));
            Assert.Same(m_car, ((GDStateLinkedSlaveInstance)States(m_rivalCar).GetStateInstance(slave)).Master);
            // Removing the slave from the rival must also end the master on the car.
            removeSlave.Execute(ref rivalContext);
            Assert.False(States(m_car).IsStateActive(master));

            link.Execute(ref carContext);
            // Removing the master, the other direction, must end the slave.
            removeMaster.Execute(ref carContext);
            Assert.False(States(m_rivalCar).IsStateActive(slave));

            CountingAction applied = Counter();
            GDContext noTarget = m_car.Context;
            // The context has no target for the slave, so the master does not activate and the
            // applied callback never fires.
            m_car.ActivateState(master, GDRemoteAffectMode.LocalAffectsLocal, ref noTarget, applied, null);
            Assert.False(States(m_car).IsStateActive(master));
            Assert.Equal(0, applied.Count);

            link.Execute(ref carContext);
            GDContext destroy = m_rivalCar.Context;
            // Destroying the slave's holder ends the master within 7 frames.
            m_rivalCar.SetStatus(GDObjectStatus.Destroyed, ref destroy);
            RunFrames(7);
            Assert.False(States(m_car).IsStateActive(master));
        }

        [Fact]
        public void BlinkingHidesInTurnsThenEndsWhenClearOrDestroysWhenBlocked()
        {
            // Rate 5 per second gives a 0.2 s period, hidden for the first half. The state lasts
            // between 0.5 s and 1 s.
            GDStateBlinking state = Asset<GDStateBlinking>("m_minDuration", 0.5f, "m_maxDuration", 1.0f, "m_blinkingRate", 5.0f, "m_percentOn", 0.5f);
            // The mine overlaps the car, so the car's blink is blocked. The rival car's is clear.
            m_car.Context.IntersectingObjects.Add(m_mine);
            Apply(state, m_car, m_car);
            Apply(state, m_rivalCar, m_rivalCar);

            // A period of 0.2 s: hidden for its first half, shown for the second.
            RunFrames(3);
            Assert.True(m_rivalCar.Modifications.IsEnabled(GDModification.HideVehicle));
            RunFrames(6);
            Assert.False(m_rivalCar.Modifications.IsEnabled(GDModification.HideVehicle));
            RunFrames(6);
            Assert.True(m_rivalCar.Modifications.IsEnabled(GDModification.HideVehicle));

            // 33 frames are 0.55 s. Past the minimum, the clear rival stops blinking and stays
            // shown, while the blocked car keeps the state.
            RunFrames(18);
            Assert.False(m_rivalCar.Modifications.IsEnabled(GDModification.HideVehicle));
            Assert.True(States(m_car).IsStateActive(state));
            // 63 frames are 1.05 s, past the maximum. The still-blocked car is destroyed.
            RunFrames(30);
            Assert.Equal(GDObjectStatus.Destroyed, m_car.Status);
        }

        [Fact]
        public void LingeringModificationsEaseBackToTheirDefault()
        {
            // The multiplier starts at 3 and eases back to its default of 1 over 1 s.
            GDStateLingering state = Asset<GDStateLingering>("m_duration", 1.0f, "m_onExpire", new GDActionArray(), "m_onRemoved", new GDActionArray(),
                "m_modifications", Modification(GDModification.FiringRateMultiplier, 3.0f));
            Apply(state, m_car, m_rivalCar);

            float multiplier;
            // After 30 frames (0.5 s) it is about halfway, 3 - 0.5 · (3 - 1) = 2.
            RunFrames(30);
            m_rivalCar.Modifications.IsEnabled(GDModification.FiringRateMultiplier, out multiplier);
            Assert.InRange(multiplier, 1.95f, 2.05f);
            // After 62 frames (about 1.03 s) the modification is gone.
            RunFrames(32);
            Assert.False(m_rivalCar.Modifications.IsEnabled(GDModification.FiringRateMultiplier));
        }

        [Fact]
        public void RemovingAStateTypeLeavesTheOthers()
        {
            GDState debuff = Asset<GDState>("m_type", GDStateType.RemovableDebuff);
            GDState otherDebuff = Asset<GDState>("m_type", GDStateType.RemovableDebuff);
            // No type is set, so this state is not a RemovableDebuff and is expected to survive.
            GDState buff = Asset<GDState>();
            Apply(debuff, m_rivalCar, m_car);
            Apply(otherDebuff, m_rivalCar, m_car);
            Apply(buff, m_car, m_car);
            GDContext context = m_car.Context;
            context.CurrentObject = m_car;

            // The action with default fields removes every RemovableDebuff state from the current
            // object, whichever asset it came from.
            Asset<GDActionRemoveStateType>().Execute(ref context);

            Assert.False(States(m_car).IsStateActive(debuff));
            Assert.False(States(m_car).IsStateActive(otherDebuff));
            Assert.True(States(m_car).IsStateActive(buff));
        }

        [Fact]
        public void ProxiedStatesHaveTheAffectorAsAggressorAndConditionsSeeIt()
        {
            GDState state = Asset<GDState>();
            // The affector is the current object and becomes the aggressor. The state is applied
            // to the current target.
            GDActionApplyProxiedState action = Asset<GDActionApplyProxiedState>("m_affectorObject", GDObjectSelectorSingle.CurrentObject,
                "m_affectedObject", GDObjectSelectorAny.CurrentTarget, "m_state", state);
            GDConditionStateActive active = Asset<GDConditionStateActive>("m_whichObject", GDObjectSelectorSingle.CurrentTarget, "m_whichState", state);
            GDConditionStateActive activeOrMissing = Asset<GDConditionStateActive>("m_whichObject", GDObjectSelectorSingle.CurrentAggressor, "m_whichState", state,
                "m_behaviourWhenInvalid", GDConditionInvalidBehaviour.IgnoreAndReturnTrue);
            GDConditionObjectIsAggressorOfStateActive aggressor = Asset<GDConditionObjectIsAggressorOfStateActive>("m_aggressor", GDObjectSelectorSingle.CurrentObject,
                "m_whichState", state);
            GDContext context = m_car.Context;
            context.CurrentTarget = m_rivalCar;

            // No affector: nothing is applied.
            action.Execute(ref context);
            Assert.False(active.IsFulfilledInternal(ref context));
            // The rival has no aggressor for this state, so the selector is invalid and
            // IgnoreAndReturnTrue makes the check pass.
            Assert.True(activeOrMissing.IsFulfilledInternal(ref context));

            // The mine now acts as affector, so it is the aggressor of the state on the rival car.
            context.CurrentObject = m_mine;
            action.Execute(ref context);
            Assert.True(active.IsFulfilledInternal(ref context));
            Assert.True(aggressor.IsFulfilledInternal(ref context));
            context.CurrentObject = m_car;
            // The aggressor check names only the mine, not the mine's owner's car.
            Assert.False(aggressor.IsFulfilledInternal(ref context));
        }
    }
}
