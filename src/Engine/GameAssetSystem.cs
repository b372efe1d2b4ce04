using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Holds the game assets, one per type marked with <see cref="GameAssetAttribute"/>. An asset is
    /// loaded the first time it is asked for: the saved asset of its friendly name or type name, else
    /// an instance holding the defaults.
    /// </summary>
    public static class GameAssetSystem
    {
        private static readonly Dictionary<Type, ScriptableObject> s_assets = new Dictionary<Type, ScriptableObject>();

        /// <summary>
        /// The asset of that type, or null when the type is not a game asset.
        /// </summary>
        public static T GetAsset<T>() where T : ScriptableObject
        {
            ScriptableObject asset;
            if (s_assets.TryGetValue(typeof(T), out asset) && asset != null)
            {
                return (T)asset;
            }
            GameAssetAttribute attribute = (GameAssetAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(GameAssetAttribute));
            if (attribute == null)
            {
                return null;
            }
            string name = string.IsNullOrEmpty(attribute.FriendlyName) ? typeof(T).Name : attribute.FriendlyName;
            T loaded = Resources.Load<T>(name);
            if (loaded == null)
            {
                loaded = ScriptableObject.CreateInstance<T>();
                loaded.name = name;
            }
            s_assets[typeof(T)] = loaded;
            return loaded;
        }
    }
}
