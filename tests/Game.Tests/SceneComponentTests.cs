/*
 * Tests small scene components by activating them and running frames, then reading back what they
 * wrote to renderers, lights or materials. The cases are prefab spawning under a holder, light
 * flicker limits, texture scrolling with wrap-around, foliage sway parameters, water tiles passing
 * renders to their parent, and sorting order.
 */
using System.Collections.Generic;
using Art;
using UnityEngine;
using UnityStandardAssets.Water;
using Xunit;

namespace Game.Tests
{
    public class SceneComponentTests : EngineTest
    {
        /// <summary>
        /// Built on the Standard shader so texture offsets and material properties can be set and
        /// read back.
        /// </summary>
        private static Material NewMaterial(string name)
        {
            Material material = new Material(Shader.Find("Standard"));
            material.name = name;
            return material;
        }

        [Fact]
        public void PrefabLinkSpawnsItsPrefabAsAChildAtTheOrigin()
        {
            GameObject prefab = new GameObject("Crate");
            prefab.transform.position = new Vector3(7f, 8f, 9f);
            prefab.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            new GameObject("Lid").transform.SetParent(prefab.transform);
            GameObject holder = Inactive("Holder");
            holder.transform.position = new Vector3(1f, 2f, 3f);
            // The prefab sits at (7, 8, 9), but the spawned child lands on the holder's position,
            // keeps the prefab's rotation as its local rotation and brings its Lid child along.
            SetField(holder.AddComponent<PrefabLink>(), "m_prefab", prefab);

            holder.SetActive(true);

            Transform child = holder.transform.Find("Crate");
            Assert.Equal(HideFlags.DontSave, child.gameObject.hideFlags);
            AssertNear(new Vector3(1f, 2f, 3f), child.position);
            Assert.True(Quaternion.Euler(0f, 30f, 0f) == child.localRotation);
            Assert.NotNull(child.Find("Lid"));
        }

        [Fact]
        public void LightFlickersBetweenItsLimits()
        {
            // A fixed seed makes the flicker sequence the same on every run.
            Random.InitState(3);
            GameObject go = new GameObject("Torch");
            Light light = go.AddComponent<Light>();
            go.AddComponent<LightFlicker>();

            HashSet<float> seen = new HashSet<float>();
            for (int i = 0; i < 120; i++)
            {
                RunFrames(1);
                Assert.InRange(light.intensity, 5f, 9f);
                seen.Add(light.intensity);
            }

            // More than 100 distinct values in 120 frames shows that the intensity changes almost
            // every frame.
            Assert.True(seen.Count > 100);
        }

        [Fact]
        public void UvScrollMovesItsOwnMaterialAndWrapsTheOffset()
        {
            GameObject go = Inactive("Belt");
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            Material first = NewMaterial("Frame");
            Material second = NewMaterial("Belt");
            renderer.sharedMaterials = new[] { first, second };
            UVScroll scroll = go.AddComponent<UVScroll>();
            // Only material 1 scrolls, through renderer.materials, which gives the renderer its
            // own copy; the shared Belt material keeps a zero offset.
            scroll.MaterialNumber = 1;
            scroll.SpeedX = 12f;
            scroll.SpeedY = -12f;
            go.SetActive(true);

            // Six frames at 1/60 s are 0.1 s. On x, 12 × 0.1 = 1.2, which wraps to 0.2; on y, −1.2
            // wraps to 0.8.
            RunFrames(6);

            Vector2 offset = renderer.materials[1].GetTextureOffset("_MainTex");
            Assert.Equal(0.2f, offset.x, 4);
            Assert.Equal(0.8f, offset.y, 4);
            Assert.Equal(Vector2.zero, second.GetTextureOffset("_MainTex"));
        }

        [Fact]
        public void FoliageSwaysFromItsPositionAndTheFixedTime()
        {
            GameObject calm = new GameObject("Bush");
            calm.transform.position = new Vector3(10f, 0f, 20f);
            MeshRenderer calmRenderer = calm.AddComponent<MeshRenderer>();
            calmRenderer.sharedMaterial = NewMaterial("Foliage");
            calm.AddComponent<FoliageShaderHelper>();
            GameObject windy = Inactive("Tree");
            windy.transform.position = new Vector3(1.5f, 0f, 0f);
            MeshRenderer windyRenderer = windy.AddComponent<MeshRenderer>();
            windyRenderer.sharedMaterial = NewMaterial("Foliage");
            SetField(windy.AddComponent<FoliageShaderHelper>(), "m_baseDynamicManitude", 5f);
            windy.SetActive(true);

            RunFrames(3);

            // For the bush at x 10, z 20, the expected time offset is Perlin noise at (1, 2), and
            // the expected magnitude is sin(10 + fixedTime), with 10 matching its x position.
            float phase = Mathf.PerlinNoise(1f, 2f);
            Assert.Equal(new Vector4(phase, 0f, phase, 0f), calmRenderer.material.GetVector("_TimeOffset"));
            Assert.Equal(Mathf.Sin(10f + Time.fixedTime), calmRenderer.material.GetFloat("_DynamicMagnitude"), 4);
            Assert.Equal(2f, windyRenderer.material.GetFloat("_DynamicMagnitude"));
        }

        [Fact]
        public void WaterTileHandsEachRenderToItsParentsWater()
        {
            GameObject water = new GameObject("Water");
            PlanarReflection reflection = water.AddComponent<PlanarReflection>();
            WaterBase waterBase = water.AddComponent<WaterBase>();
            GameObject tile = new GameObject("Tile");
            tile.transform.SetParent(water.transform);
            tile.AddComponent<MeshRenderer>();
            tile.AddComponent<WaterTile>();
            Camera camera = new GameObject("Camera").AddComponent<Camera>();

            // Two frames with one camera give two tile renders, each passed to both the reflection
            // and the water base on the tile's parent.
            RunFrames(2);

            Assert.Equal(new[] { 2, 2 }, new[] { reflection.TilesRendered, waterBase.TilesRendered });
            Assert.Same(camera, waterBase.LastCamera);
        }
    
        [Fact]
        public void SortingPriorityGoesToTheMeshRenderer()
        {
            GameObject go = Inactive("Decal");
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            // Set before activation, the priority ends up in the renderer's sortingOrder once the
            // object is switched on.
            go.AddComponent<SetSortingPriority>().m_Priority = 7;
            go.SetActive(true);
            Assert.Equal(7, renderer.sortingOrder);
        }
    }
}
