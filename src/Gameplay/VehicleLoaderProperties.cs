using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The vehicles the game loads, in the order they are indexed.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Vehicle Loader", LoadAtStartup = true)]
    public class VehicleLoaderProperties : ScriptableObject
    {
        [SerializeField]
        private List<VehicleProperties> m_vehicles = new List<VehicleProperties>();

        public List<VehicleProperties> Vehicles { get { return m_vehicles; } }
    }
}
