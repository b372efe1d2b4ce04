/*
 * Asset holding demo settings, namely a path to server responses; GetInstance fetches the
 * DemoProperties asset through GameAssetSystem.
 */
using Engine;
using UnityEngine;

namespace Demo
{
    [GameAsset(Engine.GameAssetLoadType.eLoadOnDemand, FriendlyName = "Demo Properties", LoadAtStartup = true)]
    public class DemoProperties : ScriptableObject
    {
        /// <summary>
        /// Serializable so the nested settings are shown in the inspector and saved with the asset.
        /// </summary>
        [System.Serializable]
        public class DemoServerProperties
        {
            public string PathToServerResponses { get { return m_pathToServerResponses; } }

            [SerializeField]
            private string m_pathToServerResponses = System.String.Empty;
        }

        public DemoServerProperties ServerProperties { get { return m_serverProperties; } }

        public static DemoProperties GetInstance()
        {
            return Engine.GameAssetSystem.GetAsset<DemoProperties>();
        }

        [SerializeField]
        private DemoServerProperties m_serverProperties = new DemoServerProperties();
    }
}
