/*
 * Holds the designer-set configuration for a weapon that emits projectiles. It covers how firing
 * is replicated over the network, the gameplay data given to each projectile, clip size and reload
 * timing, whether and how shooter velocity is inherited, and the action arrays run on firing and
 * reloading. Every setting is a serialized private field read through a get-only property, so
 * runtime code can read these values but not assign them. ComponentType reports
 * GDProjectileSystemProjectileComponent as the component type paired with this system.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;
	using System;
	
	public class GDProjectileSystemProjectile : GDProjectileSystem
	{
		public enum ENetSyncMode
		{
			SyncFiringState,
			SyncShots,
			SyncProjectiles
		}
		
		public enum EInheritVelocityMode
		{
			Full,
			Predictive
		}
		
		[SerializeField]
		private ENetSyncMode m_netSyncMode;
		[Tooltip("Gameplay properties of the emitted projectiles")]
		[SerializeField]
		private GDProjectileGameplayData m_projectileProperties = new GDProjectileGameplayData();
		[SerializeField]
		private bool m_inheritVelocity = true;
		
		[Tooltip("Time it takes to reload the weapon. Only relevant if 'Shots In Clip' is not 0")]
		[SerializeField]
		private float m_reloadTime;
		
		[Tooltip("Only start the reloading when the projectile has returned.")]
		[SerializeField]
		private bool m_startReloadWhenProjectileReturns;
		
		[Tooltip("Number of shots fired before the weapon will reload")]
		[SerializeField]
		private int m_shotsInClip;
		
		[Tooltip("Once the weapon starts firing, whether the weapon will continue firing regardless of input until the clip is empty.")]
		[SerializeField]
		private bool m_fireAllClip;

		[SerializeField]
		private EInheritVelocityMode m_inheritVelocityMode;

		[Tooltip("Forces the direction of the projectile to go towards the target (if present), instead of using the current node forward.")]
		[SerializeField]
		private bool m_forceDirectionTowardsTarget;
		
		[ExtendedArrayColour("#9C009DFF")]
		[Tooltip("Called when a shot is fired. 'Current Position' is set to the particle emission position")]
		[SerializeField]
		private GDActionArray m_onFire = new GDActionArray();
		
		[ExtendedArrayColour("#9C009DFF")]
		[Tooltip("Called when a reload is triggered")]
		[SerializeField]
		private GDActionArray m_onReload = new GDActionArray();

		public override Type ComponentType { get { return typeof( GDProjectileSystemProjectileComponent ); } }
		public ENetSyncMode NetSyncMode { get { return m_netSyncMode; } }
		public GDProjectileGameplayData ProjectileProperties { get { return m_projectileProperties; } }
		public float ReloadTime { get { return m_reloadTime; } }
		public bool StartReloadWhenProjectileReturns { get { return m_startReloadWhenProjectileReturns; } }
		public int ShotsInClip { get { return m_shotsInClip; } }
		public bool FireAllClip { get { return m_fireAllClip; } }
		public bool InheritVelocity { get { return m_inheritVelocity; } }
		public bool ForceDirectionTowardsTarget { get { return m_forceDirectionTowardsTarget; } }
		public GDActionArray OnFire { get { return m_onFire; } }
		public GDActionArray OnReload { get { return m_onReload; } }
		public EInheritVelocityMode InheritVelocityMode { get { return m_inheritVelocityMode; } }

		public override void DebugDraw( ref GDContext context )
		{
			// Base drawing runs first, then the fire actions; the reload actions are not drawn
			// here.
			base.DebugDraw( ref context );
			m_onFire.DebugDraw( ref context );
		}
	}
}
