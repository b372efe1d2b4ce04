using System.Collections.Generic;
using GameDesign;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module that knows the vehicles of the level: the game-design vehicle objects alive
    /// and active.
    /// </summary>
    public class VehicleSystem : MonoBehaviour
    {
        private static VehicleSystem s_instance = null;

        private readonly List<GDVehicleObject> m_vehicles = new List<GDVehicleObject>();

        public static VehicleSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Counts the vehicles, in the order they woke; <see cref="GetVehicle"/> then gives them by
        /// index until the next count.
        /// </summary>
        public int GetVehicleCount()
        {
            m_vehicles.Clear();
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDVehicleObject vehicle = objects[i] as GDVehicleObject;
                if (vehicle != null && vehicle.gameObject.activeInHierarchy)
                {
                    m_vehicles.Add(vehicle);
                }
            }
            return m_vehicles.Count;
        }

        public GDObject GetVehicle(int index)
        {
            return m_vehicles[index];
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
