/*
 * Holds the designer-set configuration for a weapon that affects an area rather than launching
 * projectiles. It covers a GDShape describing the volume, the object types and filter that decide
 * valid targets, the firing rate, clip and reload settings, and action arrays for firing,
 * reloading and hitting a target. Settings are serialized private fields exposed through get-only
 * properties, except TargetFilter, which can also be assigned at runtime.
 */
namespace GameDesign
{
	using UnityEngine;
	using Engine;
	using System;
	
	public class GDProjectileSystemShape : GDProjectileSystem
	{
		/// <summary>
		/// Bit flags over RateOfFire (1) and ReloadTime (2); both can be set at once as 3, and the
		/// field defaults to 0, meaning neither.
		/// </summary>
		[Flags]
		public enum ERoFModificationAppliesTo
		{
			RateOfFire = 1 << 0,
			ReloadTime = 1 << 1
		}

		public enum ENetSyncMode
		{
			SyncFiringState,
			SyncShots
		}
		
		[SerializeField]
		private GDShape m_shape = new GDShape();
		[SerializeField]
		[EnumFlags]
		private GDObjectType m_validTargetTypes = GDObjectType.Vehicle | GDObjectType.Deployable;
		[SerializeField]
		private GDObjectFilter m_targetFilter;

		[SerializeField]
		private ENetSyncMode m_netSyncMode;

		[SerializeField]
		[Tooltip("Number of shots per second.")]
		[Range(0.1f, 60f)]
		private float m_rateOfFire = 5f;
		[SerializeField]
		[EnumFlags]
		private ERoFModificationAppliesTo m_rateOfFireModificationAppliesTo;
		
		[Tooltip("Time it takes to reload the weapon. Only relevant if 'Shots In Clip' is not 0")]
		[SerializeField]
		private float m_reloadTime;
		
		[Tooltip("Number of shots fired before the weapon will reload")]
		[SerializeField]
		private int m_shotsInClip;
		
		[Tooltip("Once the weapon starts firing, whether the weapon will continue firing regardless of input until the clip is empty.")]
		[SerializeField]
		private bool m_fireAllClip;

		[Tooltip("Forces the direction of the projectile to go towards the target (if present), instead of using the current node forward.")]
		[SerializeField]
		private bool m_forceDirectionTowardsTarget;
		
		[Tooltip("Called when a shot is fired. 'Current Position' is set to the particle emission position")]
		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDActionArray m_onFire = new GDActionArray();
		
		[Tooltip("Called when a reload is triggered")]
		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDActionArray m_onReload = new GDActionArray();

		[Tooltip("Called when a target is hit")]
		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDActionArray m_onHitTarget = new GDActionArray();

		public override Type ComponentType { get { return typeof( GDProjectileSystemProjectileComponent ); } }
		public GDShape Shape { get { return m_shape; } }
		public GDObjectType ValidTargetTypes { get { return m_validTargetTypes; } }
		public GDObjectFilter TargetFilter { get { return m_targetFilter; } set { m_targetFilter = value; } }
		public ENetSyncMode NetSyncMode { get { return m_netSyncMode; } }
		public float RateOfFire { get { return m_rateOfFire; } }
		public ERoFModificationAppliesTo RateOfFireModificationAppliesTo { get { return m_rateOfFireModificationAppliesTo; } }
		public float ReloadTime { get { return m_reloadTime; } }
		public int ShotsInClip { get { return m_shotsInClip; } }
		public bool FireAllClip { get { return m_fireAllClip; } }
		public bool ForceDirectionTowardsTarget { get { return m_forceDirectionTowardsTarget; } }
		public GDActionArray OnFire { get { return m_onFire; } }
		public GDActionArray OnReload { get { return m_onReload; } }
		public GDActionArray OnHitTarget { get { return m_onHitTarget; } }

		public override void DebugDraw( ref GDContext context )
		{
			base.DebugDraw( ref context );
			// Only the fire actions are added to the debug drawing; the reload and hit-target
			// actions are not.
			m_onFire.DebugDraw( ref context );
		}
	}
}
