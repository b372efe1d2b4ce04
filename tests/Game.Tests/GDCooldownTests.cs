/*
 * Tests each weapon cooldown type through a car's weapon: standard charges, firing-rate scaling,
 * heat meter, hold-to-charge, power-up charges, time bank and mega meter. Weapon spawns a fresh
 * car, stores it in m_car, and returns a weapon whose asset carries the cooldown. Each test then
 * reads the matching cooldown instance to check timers and charges as frames pass. The frame
 * counts line up with 60 frames a second, so 30 frames stand for 0.5 s.
 */
using GameDesign;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDCooldownTests : GameDesignTest
    {
        /// <summary>
        /// Stands in for the charge input of a hold-to-charge weapon.
        /// </summary>
        private class HeldCondition : GDCondition
        {
            /// <summary>
            /// Set by the test to model the input being held or released, and returned whenever the
            /// condition is checked.
            /// </summary>
            public bool Held;

            public override bool IsFulfilledInternal(ref GDContext context)
            {
                return Held;
            }
        }

        /// <summary>
        /// An empty identity used as the source when a modification is enabled, valued and
        /// disabled.
        /// </summary>
        private class Actor : IGDModificationActor
        {
        }

        /// <summary>
        /// Set by Weapon, so SetCarStatus and the modification calls act on the car of the latest
        /// weapon.
        /// </summary>
        private GDObject m_car;

        /// <summary>
        /// A car given a weapon with that cooldown from its weapon entry.
        /// </summary>
        private GDWeaponComponent Weapon(GDCooldown cooldown)
        {
            m_car = Spawn("Car", GDObjectType.Vehicle, Vector3.zero);
            return m_car.AddWeapon(Set(new GDWeaponEntry(), "m_weapon", Asset<GDWeapon>("m_cooldown", cooldown)));
        }

        private void SetCarStatus(GDObjectStatus status)
        {
            // SetStatus takes the context by ref, so the car's context is copied into a local
            // first.
            GDContext context = m_car.Context;
            m_car.SetStatus(status, ref context);
        }

        [Fact]
        public void AWeaponFiresWhileItsCooldownHasChargesAndRechargesOnTheFrameLoop()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownStandard>("m_duration", 0.5f, "m_charges", 2));
            GDCooldownStandardInstance cooldown = (GDCooldownStandardInstance)weapon.Cooldown;

            // Two charges allow two immediate uses and refuse a third.
            Assert.Equal(new[] { true, true, false }, new[] { weapon.Activate(), weapon.Activate(), weapon.Activate() });
            // Twenty-eight frames fall short of the 0.5 s recharge and 32 pass it, restoring one
            // charge. Another 32 restore the second.
            RunFrames(28);
            Assert.False(weapon.Activate());
            RunFrames(4);
            Assert.Equal(1, cooldown.AvailableCharges);
            RunFrames(32);
            Assert.Equal(2, cooldown.AvailableCharges);

            // An inactive car refuses activation even with both charges ready.
            SetCarStatus(GDObjectStatus.Inactive);
            Assert.False(weapon.Activate());
        }

        [Fact]
        public void StandardRechargeRunsFromTheFirstUseAndUsesAreSpacedOut()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownStandard>("m_duration", 1.0f, "m_charges", 2, "m_interChargeDuration", 0.1f));
            GDCooldownStandardInstance cooldown = (GDCooldownStandardInstance)weapon.Cooldown;

            Assert.True(weapon.Activate());
            // m_interChargeDuration spaces uses 0.1 s apart, so an immediate second use fails but
            // succeeds 7 frames later.
            Assert.False(weapon.Activate());
            RunFrames(7);
            Assert.True(weapon.Activate());
            // The recharge timer began at the first use: 1.0 − 7/60 ≈ 0.883.
            Assert.InRange(cooldown.CurrentTimer, 0.88f, 0.89f);

            // At 58 frames, about 0.97 s, no charge is back. By 63 frames one is, and after 61
            // more frames the second is too.
            RunFrames(51);
            Assert.Equal(0, cooldown.AvailableCharges);
            RunFrames(5);
            Assert.Equal(1, cooldown.AvailableCharges);
            RunFrames(61);
            Assert.Equal(2, cooldown.AvailableCharges);
            // With every charge back the timer stops, so it is unchanged 10 frames later.
            float timer = cooldown.CurrentTimer;
            RunFrames(10);
            Assert.Equal(timer, cooldown.CurrentTimer);

            weapon.Activate();
            // Destroying the component stops the weapon, and the spent charge reads as restored to
            // 2.
            weapon.OnDestroyComponent();
            Assert.False(weapon.IsActive);
            Assert.Equal(2, cooldown.AvailableCharges);
        }

        [Fact]
        public void FiringRateModificationScalesTheRechargeAndKeepsTheTimeLeftInProportion()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownStandard>("m_duration", 1.0f, "m_charges", 1, "m_scaleWithRateOfFireModification", true));
            GDCooldownStandardInstance cooldown = (GDCooldownStandardInstance)weapon.Cooldown;
            Actor rapidFire = new Actor();

            weapon.Activate();
            RunFrames(30);
            Assert.InRange(cooldown.CurrentTimer, 0.49f, 0.51f);

            // The same actor enables and values the modification, so disabling it with that actor
            // later removes it.
            m_car.Modifications.EnableModification(GDModification.FiringRateMultiplier, rapidFire);
            m_car.Modifications.SetModificationValue(GDModification.FiringRateMultiplier, 2.0f, rapidFire);
            RunFrames(1);
            // Half of the time was left: half of the new duration, less this frame.
            Assert.InRange(cooldown.CurrentTimer, 0.23f, 0.24f);

            // Back at 1.0 s, the remaining fraction 0.233 / 0.5 ≈ 0.467 gives about 0.467 s, less
            // one frame ≈ 0.45.
            m_car.Modifications.DisableModification(GDModification.FiringRateMultiplier, rapidFire);
            RunFrames(1);
            Assert.InRange(cooldown.CurrentTimer, 0.44f, 0.46f);
        }

        [Fact]
        public void HeatMeterHeatsWhileActiveAndLocksWhenOverheatedUntilCold()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownHeatMeter>("m_heatUpDuration", 1.0f, "m_coolDownDuration", 0.5f));
            GDCooldownHeatMeterInstance heat = (GDCooldownHeatMeterInstance)weapon.Cooldown;

            // A use adds 0.1 / heat-up time, then the active weapon heats with time.
            Assert.True(weapon.Activate());
            Assert.Equal(0.1f, heat.HeatTween, 4);
            // Thirty active frames add 0.5 at the 1 s heat-up rate. After deactivation, 6 frames
            // remove 0.1 / 0.5 = 0.2.
            RunFrames(30);
            Assert.Equal(0.6f, heat.HeatTween, 3);
            weapon.Deactivate();
            RunFrames(6);
            Assert.Equal(0.4f, heat.HeatTween, 3);

            Assert.True(weapon.Activate());
            // From 0.5 after the second use, 31 frames pass 1.0, so the meter overheats and
            // refuses use.
            RunFrames(31);
            Assert.False(weapon.Activate());
            // Fifteen frames at the 0.5 s cool-down rate bring it down to about 0.5, and it stays
            // locked.
            RunFrames(15);
            Assert.InRange(heat.HeatTween, 0.4f, 0.6f);
            Assert.False(heat.IsReady());
            weapon.Deactivate();
            // The loop ends on the frame the meter reaches zero. The overheat lock is still set
            // then and clears one frame later.
            for (int frame = 0; frame < 30 && heat.HeatTween > 0.0f; frame++)
            {
                RunFrames(1);
            }
            Assert.True(heat.IsOverheating);
            RunFrames(1);
            Assert.True(weapon.Activate());

            // With a 0.2 s heat-up each use adds 0.5, so two uses fill the meter and the third is
            // refused. The overheat flag is raised only on the next frame, and Reset clears it.
            weapon = Weapon(Asset<GDCooldownHeatMeter>("m_heatUpDuration", 0.2f));
            heat = (GDCooldownHeatMeterInstance)weapon.Cooldown;
            Assert.Equal(new[] { true, true, false }, new[] { weapon.Activate(), weapon.Activate(), weapon.Activate() });
            Assert.False(heat.IsOverheating);
            RunFrames(1);
            Assert.True(heat.IsOverheating);
            heat.Reset();
            Assert.False(heat.IsOverheating);
        }

        [Fact]
        public void HoldChargeBuildsWhileTheInputHoldsAndLocksAfterBeingDisabled()
        {
            HeldCondition input = ScriptableObject.CreateInstance<HeldCondition>();
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownHoldCharge>("m_activationConditions", Conditions(input), "m_chargeDuration", 0.5f));
            GDCooldownHoldChargeInstance charge = (GDCooldownHoldChargeInstance)weapon.Cooldown;

            input.Held = true;
            // Held for 29 frames, the 0.5 s charge is not complete. Two more frames complete it,
            // and firing empties the charge.
            RunFrames(29);
            Assert.False(weapon.Activate());
            RunFrames(2);
            Assert.True(weapon.Activate());
            Assert.Equal(0.0f, charge.CurrentCharge);

            // Ten held frames give about 0.167, and the first frame after release brings it down
            // to about 0.15. Ten more frames empty it.
            RunFrames(10);
            input.Held = false;
            RunFrames(1);
            Assert.InRange(charge.CurrentCharge, 0.14f, 0.16f);
            RunFrames(10);
            Assert.Equal(0.0f, charge.CurrentCharge);

            input.Held = true;
            RunFrames(10);
            // Disabling the car mid-charge locks charging. After reactivation, 10 held frames add
            // nothing until the input is released for a frame and held again, after which 10
            // frames give about 0.167.
            SetCarStatus(GDObjectStatus.Inactive);
            RunFrames(1);
            SetCarStatus(GDObjectStatus.Active);
            RunFrames(10);
            Assert.Equal(0.0f, charge.CurrentCharge);
            input.Held = false;
            RunFrames(1);
            input.Held = true;
            RunFrames(10);
            Assert.InRange(charge.CurrentCharge, 0.16f, 0.17f);
            charge.Reset();
            Assert.Equal(0.0f, charge.CurrentCharge);
        }

        [Fact]
        public void PowerupChargesComeOnlyWithTheWeaponAndDeplete()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownPowerupStandard>("m_charges", 2, "m_interChargeDuration", 0.1f));
            GDCooldownPowerupStandardInstance powerup = (GDCooldownPowerupStandardInstance)weapon.Cooldown;

            // There are no charges until EnableWeapon grants them.
            Assert.False(weapon.Activate());
            weapon.EnableWeapon();
            Assert.True(weapon.Activate());
            Assert.False(weapon.Activate());
            // Seven frames clear the 0.1 s spacing for the second use.
            RunFrames(7);
            Assert.True(weapon.Activate());
            // With both charges spent and nothing recharging, the weapon is inactive and refuses
            // use.
            RunFrames(60);
            Assert.False(weapon.IsActive || weapon.Activate());

            // Enabling again refills to 2, and Reset leaves the weapon depleted.
            weapon.EnableWeapon();
            Assert.Equal(2, powerup.AvailableCharges);
            powerup.Reset();
            Assert.True(weapon.IsDepleted);
        }

        [Fact]
        public void TimeBankDrainsOnlyWhileActiveAndStopsTheWeaponWhenEmpty()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownPowerupTimeBank>("m_time", 0.5f));
            GDCooldownPowerupTimeBankInstance bank = (GDCooldownPowerupTimeBankInstance)weapon.Cooldown;

            Assert.False(weapon.Activate());
            weapon.EnableWeapon();
            // Each use takes a further 0.1 s.
            Assert.True(weapon.Activate());
            Assert.Equal(0.4f, bank.CurrentTimer, 4);
            weapon.Deactivate();
            // While inactive, the bank does not drain.
            RunFrames(10);
            Assert.Equal(0.4f, bank.CurrentTimer, 4);

            Assert.True(weapon.Activate());
            // The second use leaves 0.3 s, which runs out between 17 and 19 active frames. The
            // weapon then stops itself and refuses use.
            RunFrames(17);
            Assert.True(weapon.IsActive);
            RunFrames(2);
            Assert.False(weapon.IsActive || weapon.Activate());
            weapon.EnableWeapon();
            bank.Reset();
            Assert.True(weapon.IsDepleted);
        }
    
        [Fact]
        public void MegaMeterFillsOnlyWhileControllableAndIsSpentOnUse()
        {
            GDWeaponComponent weapon = Weapon(Asset<GDCooldownMega>("m_chargeGrantedPerSecond", 40f));
            GDCooldownMegaInstance mega = (GDCooldownMegaInstance)weapon.Cooldown;
            // Before PlayerControllable is enabled, 60 frames leave the charge at 20.
            RunFrames(60);
            Assert.Equal(20f, mega.CurrentCharge);

            m_car.Modifications.EnableModification(GDModification.PlayerControllable, new Actor());
            // Once controllable, 60 frames add about 40 at 40 per second.
            RunFrames(60);
            Assert.InRange(mega.CurrentCharge, 58f, 62f);
            Assert.False(weapon.Activate());
            // About 60 is not enough for a use. Adding 50 makes one possible, and it leaves about
            // 10, so a use spends about 100.
            mega.IncreaseMegaCharge(50f);
            Assert.True(weapon.Activate());
            Assert.InRange(mega.CurrentCharge, 8f, 12f);
        }
    }
}
