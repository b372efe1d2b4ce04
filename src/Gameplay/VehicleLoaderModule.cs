using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module of the vehicles that can be driven: those of the vehicle loader asset, by
    /// index (the index players' choices are kept as) or by name.
    /// </summary>
    public class VehicleLoaderModule : MonoBehaviour
    {
        private static VehicleLoaderModule s_instance = null;

        public static VehicleLoaderModule Instance()
        {
            return s_instance;
        }

        public int GetVehicleCount()
        {
            return Vehicles.Count;
        }

        /// <summary>
        /// The vehicle of that index, or null when out of range.
        /// </summary>
        public VehicleProperties GetVehicleProperties(int index)
        {
            List<VehicleProperties> vehicles = Vehicles;
            return index >= 0 && index < vehicles.Count ? vehicles[index] : null;
        }

        /// <summary>
        /// The vehicle of that name, or null.
        /// </summary>
        public VehicleProperties GetVehicleProperties(string vehicleName)
        {
            int index;
            return GetVehicleIndex(vehicleName, out index) ? Vehicles[index] : null;
        }

        /// <summary>
        /// The index of the vehicle whose asset name or vehicle name is that name; false (and -1)
        /// when there is none.
        /// </summary>
        public bool GetVehicleIndex(string vehicleName, out int index)
        {
            List<VehicleProperties> vehicles = Vehicles;
            for (int i = 0; i < vehicles.Count; ++i)
            {
                if (vehicles[i] != null && (vehicles[i].name == vehicleName || vehicles[i].VehicleName == vehicleName))
                {
                    index = i;
                    return true;
                }
            }
            index = -1;
            return false;
        }

        /// <summary>
        /// The index of the vehicle; false (and -1) when it is not one of the loader's.
        /// </summary>
        public bool GetVehicleIndex(VehicleProperties vehicle, out int index)
        {
            index = vehicle != null ? Vehicles.IndexOf(vehicle) : -1;
            return index >= 0;
        }

        private static List<VehicleProperties> Vehicles
        {
            get { return GameAssetSystem.GetAsset<VehicleLoaderProperties>().Vehicles; }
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
