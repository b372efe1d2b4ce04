using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A contraption that places the vehicles coming into its trigger in its slots: each gets a
    /// free slot and the placement state (with this contraption as aggressor), which eases it into
    /// the slot by the deadline. The deadline is set when the first vehicle comes in, the
    /// placement duration later; it is shared until every slot is free again.
    /// </summary>
    public class GDContraptionPlacementTransporterObject : GDContraptionObject
    {
        [SerializeField]
        private Transform[] m_slots = new Transform[0];

        [SerializeField]
        private float m_placementDuration = 1.0f;

        [SerializeField]
        private GDStatePlacementTransporter m_placementState;

        private GDObject[] m_occupants;
        private bool m_hasDeadline;
        private double m_deadline;

        /// <summary>
        /// The game time by which the placed vehicles reach their slots; false when none is set.
        /// </summary>
        public bool GetDeadline(out double deadline)
        {
            deadline = m_deadline;
            return m_hasDeadline;
        }

        /// <summary>
        /// The world pose of the object's slot; false for an object not placed here.
        /// </summary>
        public bool GetObjectSlotTransform(GDObject obj, out GenericTransform slotTransform)
        {
            int slot = System.Array.IndexOf(Occupants, obj);
            slotTransform = slot >= 0 ? new GenericTransform(m_slots[slot]) : GenericTransform.Identity;
            return slot >= 0;
        }

        private GDObject[] Occupants
        {
            get
            {
                if (m_occupants == null)
                {
                    m_occupants = new GDObject[m_slots.Length];
                }
                return m_occupants;
            }
        }

        protected override void OnObjectEnter(GDObject obj)
        {
            GDObject[] occupants = Occupants;
            int free = System.Array.FindIndex(occupants, occupant => occupant == null);
            if (!(obj is GDVehicleObject) || System.Array.IndexOf(occupants, obj) >= 0 || free < 0)
            {
                return;
            }
            occupants[free] = obj;
            if (!m_hasDeadline)
            {
                m_hasDeadline = true;
                m_deadline = GameTime.Time + m_placementDuration;
            }
            GDContext context = Context;
            obj.ActivateState(m_placementState, GDConstants.DefaultRemoteAffectMode, ref context, null, null);
        }

        /// <summary>
        /// A slot is freed once its vehicle is gone or no longer in the placement state.
        /// </summary>
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            GDObject[] occupants = Occupants;
            bool anyPlaced = false;
            for (int i = 0; i < occupants.Length; ++i)
            {
                GDObject occupant = occupants[i];
                if (occupant != null && (!occupant.IsValid || !occupant.GetGameplayComponent<GDStatesComponent>().IsStateActive(m_placementState)))
                {
                    occupants[i] = null;
                }
                anyPlaced |= occupants[i] != null;
            }
            m_hasDeadline &= anyPlaced;
        }
    }
}
