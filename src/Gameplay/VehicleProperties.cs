/*
 * Holds one vehicle's designer-set name, shown-name localisation key and three availability flags
 * as serialized fields with read-only getters; the vehicle loader module finds a vehicle by this
 * name or by the asset's own name.
 */
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The designer properties of one vehicle; the asset is named after the vehicle. The flags say
    /// where the vehicle may be offered.
    /// </summary>
    public class VehicleProperties : ScriptableObject
    {
        /// <summary>
        /// May differ from the asset name; a lookup by name accepts either, and the first match in
        /// loader order wins.
        /// </summary>
        [SerializeField, Tooltip("The name the vehicle is chosen by")]
        private string m_vehicleName;

        [SerializeField, Tooltip("The localisation key of the vehicle's name as shown")]
        private string m_localisationTag;

        /// <summary>
        /// A new asset starts in the released game, not DLC-only, and open to the AI.
        /// </summary>
        [SerializeField, Tooltip("Whether the vehicle is part of the released game")]
        private bool m_availableInMaster = true;

        [SerializeField, Tooltip("Whether the vehicle comes only with downloadable content")]
        private bool m_availableInDLC = false;

        [SerializeField, Tooltip("Whether the AI may be given this vehicle in battle skirmishes")]
        private bool m_availableInSkirmishAuto = true;

        public string VehicleName { get { return m_vehicleName; } }
        public string LocalisationTag { get { return m_localisationTag; } }
        public bool AvailableInMaster { get { return m_availableInMaster; } }
        public bool AvailableInDLC { get { return m_availableInDLC; } }
        public bool AvailableInSkirmishAuto { get { return m_availableInSkirmishAuto; } }
    }
}
