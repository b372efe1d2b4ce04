/*
 * Makes its owner blink by switching the HideVehicle modification on and off, then ends the state
 * or destroys the owner. The instance hides the owner on activation and starts a countdown from
 * MaxDuration, which refresh resets. Once MinDuration has passed on a locally controlled owner,
 * the state ends if nothing intersects the owner, or the owner is destroyed when the countdown
 * runs out. Until then, visibility follows a blink cycle that speeds up in the last
 * FastBlinkingDuration seconds.
 */
using System;
using Engine;
using UnityEngine;

namespace GameDesign
{
	public class GDStateBlinking : GDState
	{

		[SerializeField]
		private float m_minDuration = 3f;
		[SerializeField]
		private float m_maxDuration = 10f;

		[SerializeField]
		[Range(0.5f, 30f)]
		private float m_blinkingRate = 5f;
		[SerializeField]
		[Range(0f, 1f)]
		private float m_percentOn = 0.5f;

		[SerializeField]
		private float m_fastBlinkingDuration = 3f;
		[SerializeField]
		[Range(0.5f, 30f)]
		private float m_fastBlinkingRate = 8f;

		public float MinDuration { get { return m_minDuration; } }
		public float MaxDuration { get { return m_maxDuration; } }
		public float BlinkingRate { get { return m_blinkingRate; } }
		public float PercentOn { get { return m_percentOn; } }
		public float FastBlinkingDuration { get { return m_fastBlinkingDuration; } }
		public float FastBlinkingRate { get { return m_fastBlinkingRate; } }

		public override GDStateInstance CreateInstance( GDObject owner )
		{
			return new GDStateBlinkingInstance( this, owner );
		}
	}

	public class GDStateBlinkingInstance : GDStateInstance
	{
		GDStateBlinking m_stateAsset;
		bool m_visible;

		float m_blinkCountdownTimer;

		public GDStateBlinkingInstance( GDState state, GDObject owner )
			: base( state, owner )
		{
			m_stateAsset = state as GDStateBlinking;
		}

		protected float m_coundownTimer;

		protected override void OnActivate( ref GDContext context )
		{
			base.OnActivate( ref context );

			m_coundownTimer = m_stateAsset.MaxDuration;
			// The first blink period is 1 / BlinkingRate, which is 0.2 seconds at the default rate
			// of 5.
			m_blinkCountdownTimer = 1f / m_stateAsset.BlinkingRate;
			m_visible = false;

			m_owner.Modifications.EnableModification( GDModification.HideVehicle, m_stateAsset );
		}
		protected override void OnRefresh( ref GDContext context )
		{
			base.OnRefresh( ref context );
			m_coundownTimer = m_stateAsset.MaxDuration;
		}

		protected override void OnDeactivate( GDRemoveStateMode removeMode, ref GDContext context )
		{
			// Shows the owner only if it is hidden, so each enable of HideVehicle by this asset is
			// matched by one disable.
			if( !m_visible )
			{
				m_visible = true;
				m_owner.Modifications.DisableModification( GDModification.HideVehicle, m_stateAsset );
			}

			base.OnDeactivate( removeMode, ref context );
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			bool destroyed = false;

			//only attempt to end this state or destroy this object if:
			// the minimum duration has passed
			// and this object is controlled locally
			if( (m_coundownTimer < (m_stateAsset.MaxDuration - m_stateAsset.MinDuration)) && m_owner.IsLocallyControlled )
			{
				if( m_owner.Context.IntersectingObjects.Count == 0 )
				{
					GDContext context = m_owner.Context;
					m_owner.DeactivateState( m_state, GDRemoveStateMode.Expired, GDRemoteAffectMode.LocalAffectsLocal, ref context );
					destroyed = true;
				}
				else if( m_coundownTimer <= 0 )
				{
					GDContext context = m_owner.Context;
					m_owner.SetStatus( GDObjectStatus.Destroyed, GDStatusChangeType.OutOfBounds, GDRemoteAffectMode.LocalAffectsLocal, ref context );
					destroyed = true;
				}
			}

			if( !destroyed )
			{
				float blinkRate;
				// blinkRate holds a period in seconds: the fast rate of 8 gives 0.125.
				if( m_coundownTimer < m_stateAsset.FastBlinkingDuration )
				{
					blinkRate = 1f / m_stateAsset.FastBlinkingRate;
				}
				else
				{
					blinkRate = 1f / m_stateAsset.BlinkingRate;
				}

				m_blinkCountdownTimer -= GameTime.DeltaTime;
				if( m_blinkCountdownTimer <= 0f )
				{
					m_blinkCountdownTimer = blinkRate;
				}

				// The owner is visible during the last PercentOn share of each period; with a
				// period of 0.2 and 0.5, it stays hidden while the timer is above 0.1.
				bool visible = m_blinkCountdownTimer <= blinkRate * m_stateAsset.PercentOn;

				if( m_visible != visible )
				{
					m_visible = visible;

					if( visible )
					{
						m_owner.Modifications.DisableModification( GDModification.HideVehicle, m_stateAsset );
					}
					else
					{
						m_owner.Modifications.EnableModification( GDModification.HideVehicle, m_stateAsset );
					}
				}

				// An owner that is not locally controlled keeps counting below zero without either
				// branch above firing.
				m_coundownTimer -= GameTime.DeltaTime;
			}
		}
	}
}
