/*
 * Moves the owner into a slot of the transporter contraption that applied the state. Each update
 * polls the contraption until it reports both a deadline and a slot transform for the owner. From
 * then on, position and rotation are eased from where the owner stood at that moment to the slot,
 * arriving at the deadline. Deactivation snaps the owner onto the slot, polling once more if the
 * slot was never obtained.
 */
namespace GameDesign
{

	using UnityEngine;
	using Engine;

	public class GDStatePlacementTransporterInstance : GDStateTimedInstance
	{
		private GDContraptionPlacementTransporterObject	m_contraption;
		private double            m_animationStartTime;
		private Vector3           m_startPosition;
		private Quaternion        m_startRotation;
		private bool              m_deadlineValid;
		private double            m_deadline;
		private GenericTransform   m_targetTransform;


		public GDStatePlacementTransporterInstance(GDState state, GDObject owner) : base(state, owner)
		{
		}

		protected override void OnActivate(ref GDContext context)
		{
			base.OnActivate(ref context);
			// Updates and deactivation call this contraption, so the activating aggressor must be
			// one.
			m_contraption = context.CurrentAggressor as GDContraptionPlacementTransporterObject;
			m_deadlineValid = false;
		}

		protected override void OnUpdate()
        {
			base.OnUpdate();

			if( m_deadlineValid==false)
			{
				if( m_contraption.GetDeadline( out m_deadline)==true)
				{
					if( m_contraption.GetObjectSlotTransform( m_owner, out m_targetTransform)==true)
					{
						m_deadlineValid = true;
						m_animationStartTime = GameTime.Time;
						m_startPosition = m_owner.CachedPosition;
						m_startRotation = m_owner.CachedRotation;
					}
				}
			}

			if( m_deadlineValid==true)
			{
				// When no time is left before the deadline, the owner jumps straight to the slot;
				// otherwise, for example, 1 second of a 4 second move gives 0.25 before
				// QuadEaseInOut.
				float duration = (float)(m_deadline - m_animationStartTime);
				float percentage;
				if( duration>0.0f)
				{
					percentage = Mathf.Clamp( (float)(GameTime.Time-m_animationStartTime) / duration, 0.0f, 1.0f);
					percentage = Engine.Tween.QuadEaseInOut( percentage);
				}
				else
				{
					percentage = 1.0f;
				}

				m_owner.Position = Vector3.Lerp( m_startPosition, m_targetTransform.Position, percentage);
				m_owner.Rotation = Quaternion.Slerp( m_startRotation, m_targetTransform.Rotation, percentage);
			}
		}

		protected override void OnDeactivate(GDRemoveStateMode removeMode, ref GDContext context)
		{
			base.OnDeactivate(removeMode, ref context);

			if( m_deadlineValid==false)
			{
				if( m_contraption.GetDeadline( out m_deadline)==true)
				{
					if( m_contraption.GetObjectSlotTransform( m_owner, out m_targetTransform)==true)
					{
						m_deadlineValid = true;
					}
				}
			}

			if( m_deadlineValid==true)
			{
				m_owner.Position = m_targetTransform.Position;
				m_owner.Rotation = m_targetTransform.Rotation;
			}
		}
	}
}
