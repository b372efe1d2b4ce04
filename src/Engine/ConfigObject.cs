using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Base of the settings assets: each is loaded by name, or made with its defaults and the
    /// values of its shipped file (named after its game asset) when no saved asset exists.
    /// </summary>
    public class ConfigObject : ScriptableObject
    {
        private static readonly Dictionary<string, ConfigObject> s_loaded = new Dictionary<string, ConfigObject>();

        /// <summary>
        /// The asset of that name: the one already loaded or created, else the saved asset, else a
        /// new instance holding the defaults and its shipped file's values, which then stands as
        /// that asset.
        /// </summary>
        protected static T LoadOrCreate<T>(string name) where T : ConfigObject
        {
            ConfigObject loaded;
            T config = s_loaded.TryGetValue(name, out loaded) ? loaded as T : null;
            if (config == null)
            {
                config = Resources.Load<T>(name);
            }
            if (config == null)
            {
                config = CreateInstance<T>();
                config.name = GameAssetSystem.GetAssetName(typeof(T)) ?? name;
                GameAssetFile.Read(config);
            }
            s_loaded[name] = config;
            return config;
        }
    }
}
