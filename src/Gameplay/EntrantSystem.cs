using System.Collections.Generic;
using GameDesign;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module that knows the entrants of the level: the game-design entrant objects alive.
    /// </summary>
    public class EntrantSystem : MonoBehaviour
    {
        private static EntrantSystem s_instance = null;

        public static EntrantSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The first entrant, in the order they woke, that is controlled on this machine and not
        /// driven by the AI; null when there is none.
        /// </summary>
        public GDEntrantObject LocalLeadEntrant
        {
            get
            {
                List<GDObject> objects = GDModule.Instance().Objects;
                for (int i = 0; i < objects.Count; ++i)
                {
                    GDEntrantObject entrant = objects[i] as GDEntrantObject;
                    if (entrant != null && entrant.IsLocallyControlled && !IsAIDriven(entrant))
                    {
                        return entrant;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The entrant of this machine's lead player; null when there is none.
        /// </summary>
        public GDEntrantObject GetLeadEntrant()
        {
            Player.Persona lead = Player.PersonaManager.Instance().LocalLeadPersona;
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; lead != null && i < objects.Count; ++i)
            {
                GDEntrantObject entrant = objects[i] as GDEntrantObject;
                if (entrant != null && entrant.Persona == lead)
                {
                    return entrant;
                }
            }
            return null;
        }

        /// <summary>
        /// The number of entrants alive.
        /// </summary>
        public int GetEntrantCount()
        {
            int count = 0;
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                if (objects[i] is GDEntrantObject)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// The entrant of that index, in the order they woke; null when out of range.
        /// </summary>
        public GDEntrantObject GetEntrant(int index)
        {
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDEntrantObject entrant = objects[i] as GDEntrantObject;
                if (entrant != null && index-- == 0)
                {
                    return entrant;
                }
            }
            return null;
        }

        private static bool IsAIDriven(GDEntrantObject entrant)
        {
            GDVehicleObject vehicle = entrant.Vehicle;
            return vehicle != null && vehicle.VehicleAI.IsAIControlled;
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
    }
}
