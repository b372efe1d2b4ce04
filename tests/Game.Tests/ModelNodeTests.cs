/*
 * Drives ModelNode components on bare GameObjects and checks what they do: name hashing and pose
 * restore, a wheel's suspension against a BoxCollider ground, a track's texture scroll, and
 * GroundInfo smoothing. The constructor gives each test a fresh root scene, a "Car" parent at y =
 * 1 and a wide ground box. AddNode hangs vehicle nodes under the car. Tests move the car or the
 * ground between UpdateNode calls, then read back local positions or material offsets.
 */
using Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ModelNodeTests : EngineTest
    {
        private readonly GameObject m_car;
        /// <summary>
        /// A BoxCollider is centred on its transform, so the ground's top is position.y + size.y /
        /// 2, which starts at 0.2 + 0.5 = 0.7.
        /// </summary>
        private readonly BoxCollider m_ground;

        public ModelNodeTests()
        {
            GameManager.LoadRootScene(true);
            // Runs one frame after loading, so the scene is past its first update before the test
            // objects exist.
            RunFrames(1);
            m_car = new GameObject("Car");
            m_car.transform.position = new Vector3(0f, 1f, 0f);
            GameObject ground = new GameObject("Ground");
            ground.transform.position = new Vector3(0f, 0.2f, 0f);
            m_ground = ground.AddComponent<BoxCollider>();
            m_ground.size = new Vector3(100f, 1f, 100f);
        }

        /// <summary>
        /// Builds the object inactive so that the parent, local pose, a MeshFilter with 0.3 x 1 x 1
        /// bounds and a renderer are all in place before the node's Awake runs on SetActive(true).
        /// </summary>
        private T AddNode<T>(string name, Vector3 localPosition) where T : ModelNodeVehicle
        {
            GameObject go = Inactive(name);
            go.transform.SetParent(m_car.transform, false);
            go.transform.localPosition = localPosition;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(0.3f, 1f, 1f)) };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            T node = go.AddComponent<T>();
            go.SetActive(true);
            return node;
        }

        [Fact]
        public void AwakeHashesTheNameAndKeepsTheLocalPose()
        {
            GameObject door = new GameObject("Door(Clone)");
            door.transform.localPosition = new Vector3(1f, 2f, 3f);
            ModelNode node = door.AddComponent<ModelNodeStaticHub>();
            // The object starts inactive so m_name can be written before Awake runs; the expected
            // hash then comes from m_name, not from the object name.
            GameObject hinge = Inactive("Anything");
            SetField(hinge.AddComponent<ModelNode>(), "m_name", "Hinge");
            hinge.SetActive(true);

            // The "(Clone)" suffix is dropped before hashing.
            Assert.Equal(HashUtils.HashString("Door"), node.NameHash);
            Assert.Equal(HashUtils.HashString("Hinge"), hinge.GetComponent<ModelNode>().NameHash);

            door.transform.localPosition = new Vector3(9f, 9f, 9f);
            // ResetTransform restores the pose captured at Awake, (1,2,3), not the moved one;
            // RefreshInitialTransform later replaces that capture with (4,5,6).
            node.ResetTransform();
            AssertNear(new Vector3(1f, 2f, 3f), door.transform.localPosition);
            door.transform.localPosition = new Vector3(4f, 5f, 6f);
            node.RefreshInitialTransform();
            door.transform.localPosition = Vector3.zero;
            node.ResetTransform();
            AssertNear(new Vector3(4f, 5f, 6f), door.transform.localPosition);
        }

        [Fact]
        public void WheelSitsOnTheGroundWithinItsTravel()
        {
            ModelNodeVerletWheel wheel = AddNode<ModelNodeVerletWheel>("Wheel_FL", new Vector3(1f, 0f, 2f));

            // Ground under the rest point by more than the droop: eased down, never past TravelMin.
            m_ground.transform.position = new Vector3(0f, -0.5f, 0f);
            // The ground top is now -0.5 + 0.5 = 0 in world space, one unit below the wheel's rest
            // height of 1. A single update moves the wheel only part of the way down.
            wheel.UpdateNode(false);
            Assert.InRange(wheel.transform.localPosition.y, -0.33f, -0.001f);
            // 600 more updates let the easing settle on the lower limit, 0.333 below rest.
            for (int i = 0; i < 600; i++)
            {
                wheel.UpdateNode(false);
            }
            Assert.Equal(-0.333f, wheel.transform.localPosition.y, 3);

            // Ground above the top of the travel: clamped at TravelMax at once.
            m_ground.transform.position = new Vector3(0f, 1.2f, 0f);
            // The top is now 1.2 + 0.25 = 1.45, above the wheel's rest height, so one update jumps
            // straight to the +0.333 limit without easing.
            m_ground.size = new Vector3(100f, 0.5f, 100f);
            wheel.UpdateNode(false);
            Assert.Equal(0.333f, wheel.transform.localPosition.y, 4);
        }

        [Fact]
        public void TrackScrollsBackwardsWrappedIntoTheUnitRange()
        {
            ModelNodeVerletWheel track = AddNode<ModelNodeVerletWheel>("Track_L", new Vector3(1f, 0f, 0f));
            track.WheelType = ModelNodeVerletWheel.EWheelType.ScrollableTrack;
            // Two updates around a 2-unit move of the car along -z give the track backward travel
            // to scroll by.
            track.UpdateNode(false);
            m_car.transform.position += new Vector3(0f, 0f, -2f);
            track.UpdateNode(false);

            track.UpdateWheelRollingAndSteering(Vector3.forward, 0f, 1f);

            // The backward scroll lands at 0.8, inside [0, 1). A track is not lifted by the
            // suspension, so its local y stays 0.
            Assert.Equal(0.8f, track.GetComponent<MeshRenderer>().material.mainTextureOffset.x, 4);
            Assert.Equal(0f, track.transform.localPosition.y);
        }
    
        [Fact]
        public void GroundInfoSnapsToTheFirstSampleThenSmoothsAndProjects()
        {
            GroundInfo ground = new GroundInfo();
            GroundInfo sample = new GroundInfo();
            sample.m_bValid = true;
            sample.m_pos = new Vector3(4f, 0f, 0f);
            sample.m_orientation = Quaternion.Euler(0f, 0f, 90f);
            // A new GroundInfo is invalid, so the first valid sample is taken whole. A 90 degree
            // turn about z turns the ground normal to (-1,0,0), and projecting (1,1,0) removes its
            // x to give (0,1,0).
            ground.lerpToNewState(sample);
            AssertNear(new Vector3(0f, 1f, 0f), ground.projectVectorOnToGround(new Vector3(1f, 1f, 0f)));
            sample.m_pos = new Vector3(8f, 0f, 0f);
            // Smoothing now applies: moving from 4 towards 8 and landing at 5 means a quarter of
            // the gap per call.
            ground.lerpToNewState(sample);
            AssertNear(new Vector3(5f, 0f, 0f), ground.m_pos);
            // An invalid sample makes the state invalid at once.
            ground.lerpToNewState(new GroundInfo());
            Assert.False(ground.m_bValid);

            TerrainContactData contact = new TerrainContactData();
            // Set stores the position and the impulse exactly as given.
            contact.Set(ground.m_pos, Vector3.up, 3f);
            AssertNear(new Vector3(5f, 0f, 0f), contact.m_pos);
            Assert.Equal(3f, contact.m_impulseStength);
        }
    }
}
