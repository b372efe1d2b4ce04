/*
 * Holds a vehicle's design data as serialized fields, each exposed through a read-only property.
 * Only its health data feeds the checksum.
 */
using Engine;
using UnityEngine;
using OnlineServices.Utility;

namespace GameDesign
{
    [Engine.GameAsset(8, Category = "GameDesignVehicle", PrefixWithType = true, RemovePrefix = "GDVehicle")]
    [Engine.DebugLogOptions(0x43E0DC, typeof(GDVehicle), ShowPropertyLayout = true, ShowLog = DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator = false)]
    public class GDVehicle : GDElement, IChecksumable
    {
        /// <summary>
        /// Only Health is hashed, so weapons, FX, audio, modifications and skidmark settings leave
        /// the checksum unchanged. m_health must be assigned for this call.
        /// </summary>
        public void AppendToChecksum(SDBMHash hash)
        {
            Health.AppendToChecksum(hash);
        }

        public GDHealth Health { get { return m_health; } }
        [SerializeField] private GDHealth m_health;

        /// <summary>
        /// These array fields start as empty arrays rather than null, so a newly created asset
        /// reads as having no weapons, FX or pools.
        /// </summary>
        [SerializeField] private GDWeaponEntryArray m_weapons = new GDWeaponEntryArray(0);
        public GDWeaponEntryArray Weapons { get { return m_weapons; } }

        [SerializeField] private GDFXPrefabArray m_FX = new GDFXPrefabArray(0);
        public GDFXPrefabArray FX { get { return m_FX; } }

        [SerializeField] private GDDeployablePoolArray m_deployablePools = new GDDeployablePoolArray(0);
        public GDDeployablePoolArray DeployablePools { get { return m_deployablePools; } }

        [SerializeField] private GDVehicleAudio m_vehicleAudio;
        public GDVehicleAudio VehicleAudio { get { return m_vehicleAudio; } }

        [SerializeField] private GDEmoteGroup m_emoteGroup;
        public GDEmoteGroup EmoteGroup { get { return m_emoteGroup; } }

        [SerializeField] private GDStatusSetup m_statusSetup;
        public GDStatusSetup StatusSetup { get { return m_statusSetup; } }

        /// <summary>
        /// Unlike the arrays above, this field and the asset references have no initializer.
        /// </summary>
        [SerializeField] private GDModificationValueArray m_permanentModifications;
        public GDModificationValueArray PermanentModifications { get { return m_permanentModifications; } }

        /// <summary>
        /// Defaults: skidmarks are 1.0 wide and drawn with AllWheels.
        /// </summary>
        [SerializeField] private float m_skidmarksWidth = 1.0f;
        public float SkidmarksWidth { get { return m_skidmarksWidth; } }
        [SerializeField] private GDVehicleSkidmarksComponent.EDraw m_drawSkidmarksWith = GDVehicleSkidmarksComponent.EDraw.AllWheels;
        public GDVehicleSkidmarksComponent.EDraw DrawSkidmarksWith { get { return m_drawSkidmarksWith; } }
    }
}
