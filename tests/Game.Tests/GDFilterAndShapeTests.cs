/*
 * Tests object filters, directions, offsets and shapes against a small fixed scene built in the
 * constructor. The player sits at the origin and owns a car there and a KillMarker mine at (1, 0,
 * 0). The rival owns a car at (3, 4, 0), five from the origin, and one at (50, 0, 0). Each filter
 * test refills the list from All, applies one filter in the car's context and checks the remaining
 * objects in order. The direction tests turn the car and use the rival car as the current target;
 * the shape test needs no scene.
 */
using System.Collections.Generic;
using GameDesign;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GDFilterAndShapeTests : GameDesignTest
    {
        private readonly GDEntrantObject m_player;
        private readonly GDObject m_car;
        private readonly GDObject m_rivalCar;
        private readonly GDObject m_farCar;
        private readonly GDObject m_mine;

        public GDFilterAndShapeTests()
        {
            m_player = Spawn<GDEntrantObject>("Player", 0, Vector3.zero);
            GDEntrantObject rival = Spawn<GDEntrantObject>("Rival", 0, new Vector3(20, 0, 0));
            m_car = Spawn("Car", GDObjectType.Vehicle, Vector3.zero, m_player);
            m_rivalCar = Spawn("RivalCar", GDObjectType.Vehicle, new Vector3(3, 4, 0), rival);
            m_farCar = Spawn("FarCar", GDObjectType.Vehicle, new Vector3(50, 0, 0), rival);
            // The only deployable, and the only object given a category.
            m_mine = Spawn("Mine", GDObjectType.Deployable, new Vector3(1, 0, 0), m_player, GDObjectCategory.KillMarker);
        }

        private List<GDObject> All()
        {
            // A fresh list each time, since ApplyFilter removes from the list it is given.
            return new List<GDObject> { m_car, m_rivalCar, m_farCar, m_mine };
        }

        [Fact]
        public void FiltersRemoveTheObjectsThatFailAndKeepTheClosest()
        {
            // Enemy relation plus a range check of 10 from the owner, the player at the origin:
            // the rival car at distance 5 passes and the far car at 50 fails.
            GDObjectFilterArray both = Items<GDObjectFilterArray>(Asset<GDObjectFilterType>("m_keepRelation", GDObjectRelationship.Enemy),
                Asset<GDObjectFilterCondition>("m_conditionOnObjects", Conditions(Asset<GDConditionRangeCheck>("m_referenceObject", GDObjectSelectorSingle.Owner, "m_target", GDObjectSelectorSingle.CurrentObject, "m_range", 10.0f))));
            // Both filters are judged in the owner's context, where the rival's objects are
            // enemies.
            GDObjectFilter enemiesInRange = Asset<GDObjectFilterComposite>("m_filters", both, "m_useContextOf", GDObjectSelectorSingle.Owner);
            GDContext context = m_car.Context;
            List<GDObject> objects = All();

            enemiesInRange.ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_rivalCar }, objects);

            objects = All();
            // Of the two enemy cars, only the closer one, at 5 rather than 50, is kept.
            Asset<GDObjectFilterType>("m_keepRelation", GDObjectRelationship.Enemy, "m_useContextOf", GDObjectSelectorSingle.Owner, "m_closestOnly", true).ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_rivalCar }, objects);

            objects = All();
            // Matches the object named "FarCar", run on a copy of the asset.
            GDObjectFilter byName = Object.Instantiate(Asset<GDObjectFilterByName>("m_name", "FarCar"));
            byName.ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_farCar }, objects);
        }

        [Fact]
        public void FilterRulesOnTypeRelationCategoryAndAMissingReference()
        {
            GDContext context = m_car.Context;
            List<GDObject> objects = All();
            // Self keeps the player's own objects, and both of their types pass.
            Asset<GDObjectFilterType>("m_keepTypes", GDObjectType.Vehicle | GDObjectType.Deployable, "m_keepRelation", GDObjectRelationship.Self, "m_useContextOf", GDObjectSelectorSingle.Owner).ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_car, m_mine }, objects);

            objects = All();
            // With default fields, the mine is removed and all three vehicles are kept.
            Asset<GDObjectFilterType>().ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_car, m_rivalCar, m_farCar }, objects);

            objects = All();
            Asset<GDObjectFilterCategory>("m_keepCategories", GDObjectCategory.KillMarker | GDObjectCategory.Hazard).ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_mine }, objects);

            objects = All();
            // The car's context has no current target, so every object fails.
            Asset<GDObjectFilterCondition>("m_useContextOf", GDObjectSelectorSingle.CurrentTarget).ApplyFilter(objects, ref context);
            Assert.Empty(objects);

            // With no object to measure from, no closest one is picked.
            objects = All();
            Asset<GDObjectFilterType>("m_useContextOf", GDObjectSelectorSingle.CurrentTarget, "m_closestOnly", true).ApplyFilter(objects, ref context);
            Assert.Equal(new[] { m_car, m_rivalCar, m_farCar }, objects);
        }

        [Fact]
        public void DirectionsAndOffsetFollowTheSelectedObjects()
        {
            // A 90 degree turn about y points the car's forward along +x.
            m_car.transform.rotation = Quaternion.Euler(0, 90, 0);
            RunFrames(1);
            GDContext context = m_car.Context;
            context.CurrentTarget = m_rivalCar;
            bool valid;

            // From the player at the origin to the rival car at (3, 4, 0) is (0.6, 0.8, 0);
            // flattened it is (1, 0, 0), and a 90 degree world turn about y gives (0, 0, -1).
            GDDirection between = Asset<GDDirectionBetweenObjects>("m_from", GDObjectSelectorSingle.Owner, "m_makeFlat", true, "m_worldRotation", new Vector3(0, 90, 0));
            AssertNear(new Vector3(0, 0, -1), between.GetDirection(ref context, out valid));
            AssertNear(new Vector3(0.6f, 0.8f, 0), Asset<GDDirectionBetweenObjects>("m_from", GDObjectSelectorSingle.Owner).GetDirection(ref context, out valid));

            context.CurrentPosition = new Vector3(3, 0, -3);
            // Points from the current position to the current target: (3, 4, 0) minus (3, 0, -3)
            // is (0, 4, 3), which normalises to (0, 0.8, 0.6).
            AssertNear(new Vector3(0, 0.8f, 0.6f), Asset<GDDirectionFromCurrentPosition>().GetDirection(ref context, out valid));

            context.CurrentObject = m_car;
            // A -90 degree pitch turns forward to up in world space; the Relative form, with the
            // car turned, gives right instead.
            AssertNear(Vector3.up, Asset<GDDirectionInherited>("m_object", GDObjectSelectorSingle.CurrentObject, "m_rotation", new Vector3(-90, 0, 0)).GetDirection(ref context, out valid));
            AssertNear(Vector3.right, Asset<GDDirectionInherited>("m_object", GDObjectSelectorSingle.CurrentObject, "m_rotation", new Vector3(-90, 0, 0), "m_transformType", GDTransformType.Relative).GetDirection(ref context, out valid));

            GDOffset offset = Asset<GDOffset>("m_direction", between, "m_distance", 2.0f);
            // Two units along (0, 0, -1) from (1, 0, 0) gives (1, 0, -2).
            AssertNear(new Vector3(1, 0, -2), offset.GetOffsetPosition(new Vector3(1, 0, 0), ref context, out valid));
            context.CurrentTarget = null;
            // Without a target the direction is invalid, and the position comes back unmoved.
            AssertNear(new Vector3(1, 0, 0), offset.GetOffsetPosition(new Vector3(1, 0, 0), ref context, out valid));
            Assert.False(valid);
            Assert.Equal(Vector3.zero, Asset<GDDirectionFromCurrentPosition>().GetDirection(ref context, out valid));
        }

        [Fact]
        public void EachShapeHoldsThePointsUpToItsEdges()
        {
            Vector3 forward = Vector3.forward;
            // The surface at radius 2 counts as inside.
            GDShape sphere = GDShape.CreateSphere(Vector3.zero, 2);
            Assert.True(sphere.ContainsPoint(new Vector3(0, 2, 0)));
            Assert.False(sphere.ContainsPoint(new Vector3(0, 2.01f, 0)));

            // A 90 degree cone reaches 45 degrees either side of forward, so 44 degrees is in and
            // 46 is out.
            GDShape cone = GDShape.CreateCone(Vector3.zero, forward, 10, 90, 0);
            Assert.True(cone.ContainsPoint(Quaternion.Euler(0, 44, 0) * forward * 9));
            Assert.False(cone.ContainsPoint(Quaternion.Euler(0, 46, 0) * forward * 9));
            // The last argument of 2 admits (1.5, 0, 0.1), about 86 degrees off the axis, but
            // still not a point just behind the apex.
            GDShape clipped = GDShape.CreateCone(Vector3.zero, forward, 10, 90, 2);
            Assert.True(clipped.ContainsPoint(new Vector3(1.5f, 0, 0.1f)));
            Assert.False(clipped.ContainsPoint(new Vector3(0, 0, -0.1f)));

            // 90 degrees across and 30 degrees up and down, so 15 either way of level in pitch: 40
            // degrees of yaw and 10 of pitch are in, and 20 of pitch is out.
            GDShape section = GDShape.CreateSphereSection(Vector3.zero, forward, 10, 90, 30, 0);
            Assert.True(section.ContainsPoint(Quaternion.Euler(0, 40, 0) * forward * 5));
            Assert.False(section.ContainsPoint(Quaternion.Euler(-20, 0, 0) * forward * 5));
            Assert.True(section.ContainsPoint(Quaternion.Euler(-10, 0, 0) * forward * 5));

            // A width of 2 is a radius of 1 about the axis.
            GDShape beam = GDShape.CreateBeam(Vector3.zero, forward, 10, 2);
            Assert.True(beam.ContainsPoint(new Vector3(0.99f, 0, 10)));
            Assert.False(beam.ContainsPoint(new Vector3(1.01f, 0, 5)));

            // Built by hand: half-width 1 in x and half-height 2 in y, along a beam 10 long.
            GDShape box = new GDShape { Type = GDShapeType.SquareBeam, Direction = forward, Length = 10, Width = 2, Height = 4 };
            Assert.True(box.ContainsPoint(new Vector3(0.9f, 1.9f, 5)));
            Assert.False(box.ContainsPoint(new Vector3(0, 2.1f, 5)));
            // The broad test accepts 2.39 from the centre, beyond the 2.01 that ContainsPoint
            // refuses.
            Assert.True(sphere.BroadlyContainsPoint(new Vector3(0, 2.39f, 0)));
        }
    }
}
