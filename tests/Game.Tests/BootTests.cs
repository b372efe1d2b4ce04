/*
 * Drives the boot path end to end: each test sets the launch conditions (Steam launch mark,
 * command line, resolution, boot config or an open boot scene), calls
 * BootController.OnInitialSceneLoaded, then advances frames with RunFrames before reading the quit
 * request, loaded scenes, config and GameTime.
 */
using Engine;
using Engine.Graphics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void StartNotThroughSteamQuitsAtTheBootCheck()
        {
            // With no Steam launch mark the boot check fails, so quit is requested and no
            // GameManager is made.
            BootController.OnInitialSceneLoaded();

            Assert.True(Application.QuitRequested);
            Assert.Equal(StackTraceLogType.None, Application.GetStackTraceLogType(LogType.Log));
            Assert.True(GameManager.Instance() == null);
            Assert.Contains(Log, line => line.Contains("not launched through Steam"));
        }

        [Fact]
        public void BootThroughSteamLoadsTheRootBesideTheOpenScene()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            // The last +connect_lobby has no value, so the expected lobby is 222, the last one
            // given with an id, not 111.
            SetCommandLine("game", "+connect_lobby", "111", "+connect_lobby", "222", "+connect_lobby");
            Screen.currentResolution = new Resolution { width = 1280, height = 720 };
            Scene open = SceneManager.GetActiveScene();
            double before = GameTime.Time;

            BootController.OnInitialSceneLoaded();
            RunFrames(2);

            Assert.False(Application.QuitRequested);
            Assert.Equal("222", BootConfig.Instance.LobbyToJoin);
            Assert.Equal(1280, ScreenSettings.StartupResolution.width);
            Assert.True(open.IsValid());
            Assert.True(SceneManager.GetSceneByName(GameManager.c_rootSceneName).IsValid());
            // Two frames advance GameTime by exactly two FrameDuration, to five decimal places.
            Assert.Equal(2 * FrameLoop.FrameDuration, GameTime.Time - before, 5);
        }

        [Fact]
        public void SandboxModeAdvancesGameTimeWithoutTheGameManager()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            BootConfig.Initialise();
            BootConfig.Instance.SandboxMode = true;
            double before = GameTime.Time;

            BootController.OnInitialSceneLoaded();
            RunFrames(3);

            Assert.True(GameManager.Instance() == null);
            Assert.NotNull(GameObject.Find("TimeUpdater").GetComponent<GameTimeSandboxUpdater>());
            Assert.Equal(3 * FrameLoop.FrameDuration, GameTime.Time - before, 5);
        }

        [Fact]
        public void BootSceneGoesThroughPlugInsToTheRootScene()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            SceneManager.SetActiveScene(SceneManager.CreateScene("BootScene"));
            BootController boot = new GameObject("Boot").AddComponent<BootController>();
            BootConfig.Initialise();
            BootConfig.Instance.TimeScale = 0.5f;

            BootController.OnInitialSceneLoaded();
            // Time scale is applied during OnInitialSceneLoaded itself, before any frame runs.
            Assert.Equal(0.5f, Time.timeScale);
            RunFrames(1);
            Assert.True(GameManager.Instance() == null);
            // GameManager exists only after the second frame; by then BootScene has been unloaded.
            RunFrames(1);

            Assert.True(GameManager.Instance() != null);
            Assert.False(SceneManager.GetSceneByName("BootScene").IsValid());
            // This uses the engine's object equality, which is true for a destroyed component even
            // though the variable still holds it.
            Assert.True(boot == null);
        }
    }
}
