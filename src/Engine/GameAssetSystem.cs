using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Holds the game assets, one per type marked with <see cref="GameAssetAttribute"/>. An asset is
    /// loaded the first time it is asked for: the saved asset of its friendly name or type name, else
    /// an instance holding the defaults, with the fields of its shipped file (<see cref="GameAssetFile"/>)
    /// when it has one. Those marked to load at startup are loaded when the root starts.
    /// </summary>
    public static class GameAssetSystem
    {
        private static readonly Dictionary<Type, ScriptableObject> s_assets = new Dictionary<Type, ScriptableObject>();
        private static bool s_loaded;

        /// <summary>
        /// Raised when the startup assets have been loaded for the first time.
        /// </summary>
        public static event Action OnGameAssetsLoaded;

        /// <summary>
        /// True once the startup assets have been loaded.
        /// </summary>
        public static bool IsLoaded()
        {
            return s_loaded;
        }

        /// <summary>
        /// Loads every game asset marked to load at startup; the first time, then raises
        /// OnGameAssetsLoaded.
        /// </summary>
        public static void LoadStartupAssets()
        {
            MethodInfo getAsset = typeof(GameAssetSystem).GetMethod("GetAsset");
            foreach (Type type in typeof(GameAssetSystem).Assembly.GetTypes())
            {
                GameAssetAttribute attribute = (GameAssetAttribute)Attribute.GetCustomAttribute(type, typeof(GameAssetAttribute));
                if (attribute != null && attribute.LoadAtStartup && !type.IsAbstract && typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    getAsset.MakeGenericMethod(type).Invoke(null, null);
                }
            }
            if (!s_loaded)
            {
                s_loaded = true;
                Action handler = OnGameAssetsLoaded;
                if (handler != null)
                {
                    handler();
                }
            }
        }

        /// <summary>
        /// The name of the type's asset and shipped file: its friendly name, else the type's name;
        /// null when the type is not a game asset.
        /// </summary>
        public static string GetAssetName(Type type)
        {
            GameAssetAttribute attribute = (GameAssetAttribute)Attribute.GetCustomAttribute(type, typeof(GameAssetAttribute));
            if (attribute == null)
            {
                return null;
            }
            return string.IsNullOrEmpty(attribute.FriendlyName) ? type.Name : attribute.FriendlyName;
        }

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
            string name = GetAssetName(typeof(T));
            if (name == null)
            {
                return null;
            }
            T loaded = Resources.Load<T>(name);
            if (loaded == null)
            {
                loaded = ScriptableObject.CreateInstance<T>();
                loaded.name = name;
                GameAssetFile.Read(loaded);
            }
            s_assets[typeof(T)] = loaded;
            return loaded;
        }
    }
}
