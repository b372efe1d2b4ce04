/*
 * A MonoBehaviour singleton that gives access to the UIProperties asset. It is published in Awake
 * and cleared only when this same instance is destroyed, so Instance returns null before Awake and
 * after destruction.
 */
using Engine;
using UnityEngine;

namespace Game
{
    public class GameUiModule : MonoBehaviour
    {
        private static GameUiModule s_instance = null;

        public static GameUiModule Instance()
        {
            return s_instance;
        }

        public UIProperties UIProperties
        {
            // Fetched from the asset system on every read; the value is not cached here.
            get { return GameAssetSystem.GetAsset<UIProperties>(); }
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
