using Gameplay;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The game module of matchmaking in the menus; it decides whether a match may be filled up
    /// with AI players.
    /// </summary>
    public class UiMatchmaking : MonoBehaviour
    {
        private static UiMatchmaking s_instance = null;

        public static UiMatchmaking Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// True when a match may start with a single player and AI players: never with AI turned
        /// off in the boot settings, in ranked matches only when the boot settings allow AI there.
        /// </summary>
        public bool GetAllowSinglePlayer()
        {
            BootConfig config = BootConfig.Instance;
            if (config != null && !config.EnableAI)
            {
                return false;
            }
            if (LevelLoadingContext.Instance().LobbyType == ELobbyType.Ranked)
            {
                return config != null && config.RankedMatchingAlllowsAi;
            }
            return true;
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
