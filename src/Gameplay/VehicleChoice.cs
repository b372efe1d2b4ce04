using System;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// A vehicle a player drives, by the vehicle's name.
    /// </summary>
    [Serializable]
    public class VehicleChoice
    {
        [SerializeField]
        private string m_vehicleName;

        public VehicleChoice(string vehicleName)
        {
            m_vehicleName = vehicleName;
        }

        public string VehicleName { get { return m_vehicleName; } }
    }
}
