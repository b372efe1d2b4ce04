using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The game module that plays world FX: effects at a place rather than on an object. Each
    /// asset has a pool of copies of its prefab, made as needed up to its pool size; a play takes a
    /// copy that has finished, else makes one, else takes back the copy started longest ago.
    /// </summary>
    public class GDWorldFXSystem : MonoBehaviour
    {
        private static GDWorldFXSystem s_instance = null;

        private readonly Dictionary<GDWorldFX, List<GDWorldFXInstance>> m_pools = new Dictionary<GDWorldFX, List<GDWorldFXInstance>>();

        public static GDWorldFXSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Plays the asset's FX at the pose, moving with the platform when one is given. An asset
        /// without a prefab plays nothing.
        /// </summary>
        public void Play(GDWorldFX worldFX, GenericTransform pose, GDMovingPlatform attachedToPlatform)
        {
            if (worldFX == null || worldFX.FXPrefab == null)
            {
                return;
            }
            List<GDWorldFXInstance> pool;
            if (!m_pools.TryGetValue(worldFX, out pool))
            {
                pool = new List<GDWorldFXInstance>();
                m_pools.Add(worldFX, pool);
            }
            // A copy left on a platform goes when the platform is destroyed.
            pool.RemoveAll(instance => instance.Root == null);

            GDWorldFXInstance chosen = null;
            for (int i = 0; i < pool.Count && chosen == null; ++i)
            {
                if (!pool[i].IsPlaying)
                {
                    chosen = pool[i];
                }
            }
            if (chosen == null && pool.Count < worldFX.PoolSize)
            {
                GameObject root = Instantiate(worldFX.FXPrefab);
                root.transform.SetParent(transform, false);
                chosen = new GDWorldFXInstance(root);
                pool.Add(chosen);
            }
            if (chosen == null)
            {
                for (int i = 0; i < pool.Count; ++i)
                {
                    if (chosen == null || pool[i].StartTime < chosen.StartTime)
                    {
                        chosen = pool[i];
                    }
                }
            }
            if (chosen != null)
            {
                chosen.Play(worldFX, pose, attachedToPlatform != null ? attachedToPlatform.transform : transform);
            }
        }

        /// <summary>
        /// The copies of the asset's prefab made so far, or none.
        /// </summary>
        public List<GDWorldFXInstance> GetPool(GDWorldFX worldFX)
        {
            List<GDWorldFXInstance> pool;
            return m_pools.TryGetValue(worldFX, out pool) ? pool : new List<GDWorldFXInstance>();
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        void Update()
        {
            foreach (List<GDWorldFXInstance> pool in m_pools.Values)
            {
                for (int i = 0; i < pool.Count; ++i)
                {
                    if (pool[i].Root != null)
                    {
                        pool[i].Update(transform);
                    }
                }
            }
        }
    }
}
