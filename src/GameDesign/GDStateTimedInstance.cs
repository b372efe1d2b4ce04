/*
 * Counts down the timed state's duration from activation, restarts it on refresh when the asset
 * says RefreshDuration, and removes the state as Expired once it reaches zero. On removal it runs
 * the expire actions for expiry or the removed actions for any other mode, with the last aggressor
 * in the context, before the base deactivation.
 */
namespace GameDesign
{
    using UnityEngine;
    using Engine;


    public class GDStateTimedInstance : GDStateInstance
	{
		protected float m_coundownTimer;

		public GDStateTimedInstance(GDState state, GDObject owner) : base(state, owner)
		{

		}

        [ExposeProperty]
        public float RemainingDuration
        {
            get{
                return m_coundownTimer;
            }
            set{
                m_coundownTimer = value;
            }
        }

        public override float DurationTween
        {
            get
            {
                if (m_isActive)
                {
                    GDStateTimed state = m_state as GDStateTimed;
                    // Gives the remaining fraction; for example, 1.5 seconds left of 5 gives 0.3.
                    // It is 0 while inactive.
                    return m_coundownTimer / state.Duration;
                }
                return 0.0f;
            }
        }

		protected override void OnActivate(ref GDContext context)
		{
			base.OnActivate(ref context);

			var stateTimed = m_state as GDStateTimed;
			m_coundownTimer = stateTimed.Duration;
		}

		protected override void OnRefresh(ref GDContext context)
		{
			base.OnRefresh(ref context);
			
			var stateTimed = m_state as GDStateTimed;
			if (stateTimed.RefreshBehaviour == GDStateTimed.ERefreshMode.RefreshDuration)
			{
				m_coundownTimer = stateTimed.Duration;
			}
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			
			// The check runs before the decrement, so removal happens on the update after the
			// timer drops to zero or below.
			if (m_coundownTimer <= 0)
			{
				// Local-only states expire only on the locally controlled owner, using local
				// affect modes; other states use all four.
				if (m_state.NetworkMode == GDNetworkReplication.LocalOnly)
				{
					if (m_owner.IsLocallyControlled)
					{
						GDContext context = m_owner.Context;
						context.CurrentAggressor = m_initialAggressor;
						m_owner.DeactivateState(m_state, GDRemoveStateMode.Expired, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal, ref context);
					}
				}
				else
				{
					GDContext context = m_owner.Context;
					context.CurrentAggressor = m_initialAggressor;
					m_owner.DeactivateState(m_state, GDRemoveStateMode.Expired, GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal | GDRemoteAffectMode.LocalAffectsRemote | GDRemoteAffectMode.RemoteAffectsRemote, ref context);
				}
				// Leaves RemainingDuration at 0 rather than a negative leftover.
				m_coundownTimer = 0;
			}
			else
			{
				m_coundownTimer -= UnityEngine.Time.deltaTime;
			}
		}

		protected override void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
		{
			GDStateTimed stateTimed = m_state as GDStateTimed;
            GDContext actionContext = m_owner.Context;
            actionContext.CurrentAggressor = this.LastAggressor;

			if (removeMode == GDRemoveStateMode.Expired)
			{
				stateTimed.OnExpire.Execute( ref actionContext);
			}
			else
			{
				stateTimed.OnRemoved.Execute( ref actionContext);
			}

			base.OnDeactivate(removeMode, ref context);
		}
	}
}
