using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// A player or AI taking part in the level. It owns itself and the objects it places, so it is
    /// the owner every object of its side reports.
    /// </summary>
    public class GDEntrantObject : GDObject
    {
        // Vehicles and contraptions

        /// <summary>
        /// The team the entrant plays in; null when the level has no teams.
        /// </summary>
        public Gameplay.Team Team { get; set; }

        private GDPlayerFlowComponent m_playerFlow;

        /// <summary>
        /// The entrant's part in the level flow: its player flow and camera.
        /// </summary>
        public GDPlayerFlowComponent PlayerFlow { get { return m_playerFlow; } }

        /// <summary>
        /// The player the entrant stands for; null for none.
        /// </summary>
        public Player.Persona Persona { get; set; }

        private EntrantRecovery m_recovery;

        public EntrantRecovery Recovery { get { return m_recovery; } }

        private readonly Engine.VehicleInputTransformer m_vehicleInput = new Engine.VehicleInputTransformer();

        /// <summary>
        /// The driving input of the entrant's player, read now from the player's pads; null for an
        /// entrant without a player.
        /// </summary>
        public Engine.VehicleInputTransformer getVehicleInput()
        {
            if (Persona == null || Persona.InputCollector == null)
            {
                return null;
            }
            m_vehicleInput.Update(Persona.InputCollector.GameplayGamePad);
            return m_vehicleInput;
        }

        /// <summary>
        /// The vehicle the entrant drives: the first vehicle among the objects it owns, or null.
        /// </summary>
        public GDVehicleObject Vehicle
        {
            get
            {
                List<GDObject> owned = Context.OwnedObjects;
                for (int i = 0; i < owned.Count; ++i)
                {
                    GDVehicleObject vehicle = owned[i] as GDVehicleObject;
                    if (vehicle != null)
                    {
                        return vehicle;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// An entrant always has its player flow component: that of its prefab, else a new one.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_recovery = new EntrantRecovery(this);
            m_playerFlow = GetComponent<GDPlayerFlowComponent>();
            if (m_playerFlow == null)
            {
                m_playerFlow = gameObject.AddComponent<GDPlayerFlowComponent>();
            }
        }

        void Update()
        {
            m_recovery.Update(UnityEngine.Time.deltaTime);
        }
    }
}
