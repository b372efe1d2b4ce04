/*
 * Pools a fixed number of GDProjectile objects created up front, together with one render pool per
 * render entry in the projectile data. EmitProjectile takes an available projectile and starts it.
 * Each frame Update advances the projectiles in use, then LateUpdate runs their late step, returns
 * the Dead ones to the pool, and only then updates the render pools. Reset returns every
 * projectile in use at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
	public class GDProjectilePool : GDObjectPool<GDProjectile>
	{
		private GDProjectileRenderPool[] m_renderPools; 

		public GDProjectilePool(GDObject owner, GameObject rootObject, GDProjectileGameplayData gameplayData, GDProjectileData data, IGDProjectileEventReceiver eventReceiver, int projectileCount) : base(projectileCount)
		{
			int renderCount = data.ProjectileRenders.Length;

			m_renderPools = new GDProjectileRenderPool[renderCount];
			for (int i = 0; i < renderCount; ++i)
			{
				// Each render pool is sized for the full projectile count and receives its index
				// in the render array.
				m_renderPools[i] = data.ProjectileRenders[i].CreateProjectileRenderPool(rootObject, projectileCount, i);
			}


			for (int i = 0; i < projectileCount; ++i)
			{
				Add(new GDProjectile(owner, gameplayData, data, eventReceiver));
			}

			// Preallocated to the pool size, because no more projectiles than that can be in use.
			m_projectilesToRemove = new List<GDProjectile>(projectileCount);
		}

		public void OnDestroy()
		{
			int length = m_available.Count;
			for(int i = 0; i < length; ++i)
			{
				m_available[i].OnDestroy();
			}
			foreach (var used in m_used)
			{
				used.OnDestroy();
			}

			length = m_renderPools.Length;
			for (int i = 0; i < length; ++i)
			{
				GDProjectileRenderPool pool = m_renderPools[i];
				if (pool != null)
				{
					pool.OnDestroy();
				}
			}
		}

		public virtual void EmitProjectile(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
		{
			GDProjectile projectile = GetAvailableObject();
			// When every projectile is in use, the shot is dropped without any event.
			if (projectile != null)
			{
				projectile.Start(startPosition, startVelocity, startDirection, lifetime, ignoreCollisionsDistance);
			}
		}
		
		public virtual void Update()
		{
			foreach(GDProjectile proj in m_used)
			{
				proj.Update();
			}
		}
		
		public virtual void LateUpdate()
		{
			// Dead projectiles are collected first and released after the loop, because releasing
			// changes m_used, and a HashSet enumerator is invalid once its set changes.
			var iter = m_used.GetEnumerator();
			m_projectilesToRemove.Clear();

			while(iter.MoveNext())
			{
				GDProjectile proj = iter.Current;
				proj.LateUpdate ();
				if(proj.State == EProjectileState.Dead)
				{
					m_projectilesToRemove.Add(proj);
				}
			}

			int length = m_projectilesToRemove.Count;
			for(int i = 0; i < length; ++i)
			{
				ReleaseObject(m_projectilesToRemove[i]);
			}

			// The render pools run after the release step, so m_used no longer holds this frame's
			// Dead projectiles when they do.
			length = m_renderPools.Length;
			for (int i = 0; i < length; ++i)
			{
				if (m_renderPools[i] != null)
				{
					m_renderPools[i].Update(this);
				}
			}
		}
		
		/// <summary>
		/// Moves projectiles straight back to m_available and clears m_used only after the loop,
		/// for the same enumeration reason as in LateUpdate.
		/// </summary>
		public virtual void Reset()
		{
			var iter = m_used.GetEnumerator();
			while(iter.MoveNext())
			{
				GDProjectile proj = iter.Current;
				proj.Reset();
				m_available.Add(proj);
			}
			
			m_used.Clear();
		}
		
		/// <summary>
		/// Returns the struct enumerator, so a foreach over the pool does not allocate.
		/// </summary>
		public HashSet<GDProjectile>.Enumerator GetEnumerator()
		{
			return m_used.GetEnumerator();
		}
		
		private List<GDProjectile> m_projectilesToRemove;
	}
}
