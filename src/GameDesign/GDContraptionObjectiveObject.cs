using Gameplay;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// An objective of a team (a flag): it waits in its base until a vehicle of another team
    /// touches it and carries it off. It is dropped where it is when its carrier goes, and a
    /// vehicle of its own team touching it there returns it to its base.
    /// </summary>
    public class GDContraptionObjectiveObject : GDContraptionObject
    {
        public enum EState
        {
            eInBase,
            eCarried,
            eDropped,
        }

        [SerializeField]
        private TeamManager.TeamID m_team;

        private EState m_state = EState.eInBase;
        private GDVehicleObject m_carrier;
        private Vector3 m_basePosition;
        private Quaternion m_baseRotation;

        public TeamManager.TeamID Team { get { return m_team; } }
        public EState CurrentState { get { return m_state; } }

        /// <summary>
        /// The vehicle carrying the objective; null unless carried.
        /// </summary>
        public GDVehicleObject Carrier { get { return m_carrier; } }

        protected override void Awake()
        {
            base.Awake();
            m_basePosition = transform.position;
            m_baseRotation = transform.rotation;
        }

        protected override void OnObjectEnter(GDObject obj)
        {
            GDVehicleObject vehicle = obj as GDVehicleObject;
            if (vehicle == null || vehicle.Team == null || m_state == EState.eCarried)
            {
                return;
            }
            if (vehicle.Team.ID != m_team)
            {
                m_state = EState.eCarried;
                m_carrier = vehicle;
            }
            else if (m_state == EState.eDropped)
            {
                m_state = EState.eInBase;
                Position = m_basePosition;
                Rotation = m_baseRotation;
            }
        }

        /// <summary>
        /// A carried objective goes where its carrier goes, and drops when the carrier is gone.
        /// </summary>
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (m_state != EState.eCarried)
            {
                return;
            }
            if (m_carrier.IsValid)
            {
                Position = m_carrier.Transform.position;
            }
            else
            {
                m_state = EState.eDropped;
                m_carrier = null;
            }
        }
    }
}
