using UnityEngine;
using UnityEngine.SceneManagement;

namespace Engine
{
    /// <summary>
    /// The root of the running game: one object that lives for the whole session and holds the game
    /// modules. It advances the game clocks each frame.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public const string c_rootSceneName = "Root";

        private static GameManager s_instance = null;

        public static GameManager Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Loads the root scene and creates what it holds, kept for the whole session. From the boot
        /// scene (false) it replaces every open scene; a direct start (true) adds it beside the scene
        /// that is open.
        /// </summary>
        public static void LoadRootScene(bool keepOpenScenes)
        {
            SceneManager.LoadScene(c_rootSceneName, keepOpenScenes ? LoadSceneMode.Additive : LoadSceneMode.Single);
            GameAssetSystem.LoadStartupAssets();
            GameObject root = new GameObject("GameManager");
            DontDestroyOnLoad(root);
            s_instance = root.AddComponent<GameManager>();
            root.AddComponent<GameDesign.GDModule>();
            root.AddComponent<GameDesign.GDWorldFXSystem>();
            root.AddComponent<Gameplay.EntrantSystem>();
            root.AddComponent<Gameplay.VehicleSystem>();
            root.AddComponent<AI.AIManager>();
            // Players: input devices, game states, personas and what their data reaches.
            root.AddComponent<GameInputModule>();
            root.AddComponent<GameStateManager>();
            root.AddComponent<Player.PersonaManager>();
            root.AddComponent<Gameplay.TeamManager>();
            root.AddComponent<Game.GameUiModule>();
            root.AddComponent<UI.MenuSystem>();
            root.AddComponent<UI.OverlaySystem>();
            root.AddComponent<global::UI.UiPadRemoval>();
            root.AddComponent<Achievements.AchievementSystem>();
            // Match setup: the network manager, levels, vehicles, tutorial, lap tool, UI streaming
            // and matchmaking that the level loading context (kept by the game states) reads.
            root.AddComponent<Multiplayer.MMNetworkManager>();
            root.AddComponent<LevelManager>();
            root.AddComponent<Gameplay.VehicleLoaderModule>();
            root.AddComponent<Tutorials.TutorialModule>();
            root.AddComponent<Gameplay.LapToolModule>();
            root.AddComponent<UI.EngineUiModule>();
            root.AddComponent<global::UI.UiMatchmaking>();
            // Multiplayer: the Steam lobby groups (after the personas, whose front-end lobby they
            // join) and LAN discovery.
            root.AddComponent<Steam.Groups_Steam>();
            root.AddComponent<Multiplayer.MMNetworkDiscovery>();
            // Level flow: the flow of the match's mode (ended before the cameras it uses), the
            // cameras and the design events.
            root.AddComponent<Gameplay.LevelFlowSystem>();
            root.AddComponent<CameraManager>();
            root.AddComponent<GameDesign.GDEventSystem>();
            // Vehicle selection: the showroom scene and the vehicles shown in it.
            root.AddComponent<global::UI.FrontendWorldSceneSystem>();
            root.AddComponent<Gameplay.AvatarVehicleModule>();
            // Front end: progression, popups, then the pages' views handed to the menu system.
            root.AddComponent<Gameplay.Progression.ProgressionSystem>();
            root.AddComponent<UI.PopupSystem>();
            global::UI.FrontEndViews.Build(root.transform);
        }

        /// <summary>
        /// The module of that type held by the game manager, or null.
        /// </summary>
        public T GetGameModule<T>() where T : Component
        {
            return GetComponent<T>();
        }

        void Update()
        {
            GameTime.Update();
            Steam.SteamModule.Update();
            OnlineServices.ServiceCaller.Update();
            Console.Update();
        }
    }
}
