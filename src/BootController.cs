/*
 * Starts the game after the first scene loads. OnInitialSceneLoaded configures log stack traces,
 * loads BootConfig, quits if the Steam boot check fails, reads a lobby to join from the command
 * line and fixes the startup resolution. If the boot scene is loaded, it applies the configured
 * time scale and hands over to the controller instance in that scene. Otherwise it loads the root
 * scene directly or, in sandbox mode, spawns a time updater. The instance's Update then steps a
 * small state machine that ends by loading the root scene once.
 */
using Engine;
using Engine.Graphics;
using Steam;

public class BootController : UnityEngine.MonoBehaviour
{
    private static readonly string BootSceneName = "BootScene";

    /// <summary>
    /// With no load type given, this attribute runs after the first scene has loaded, which is why
    /// Awake has already set m_instance when the boot scene is present.
    /// </summary>
    [UnityEngine.RuntimeInitializeOnLoadMethodAttribute]
    public static void OnInitialSceneLoaded()
    {
        // Plain logs carry no stack trace; warnings, errors and asserts keep script-only traces.
        UnityEngine.Application.SetStackTraceLogType(UnityEngine.LogType.Log, UnityEngine.StackTraceLogType.None);
        UnityEngine.Application.SetStackTraceLogType(UnityEngine.LogType.Warning, UnityEngine.StackTraceLogType.ScriptOnly);
        UnityEngine.Application.SetStackTraceLogType(UnityEngine.LogType.Error, UnityEngine.StackTraceLogType.ScriptOnly);
        UnityEngine.Application.SetStackTraceLogType(UnityEngine.LogType.Assert, UnityEngine.StackTraceLogType.ScriptOnly);

        // Initialize/Load BootConfig
        BootConfig.Initialise();

        // Check if already running through steam, if not then restart through steam
        if( !SteamModule.BootCheck() )
        {
            UnityEngine.Application.Quit();
            return;
        }

        // check for multiplayer invite launch 
        string[] l_args = System.Environment.GetCommandLineArgs();
        if (l_args != null)
        {
            int l_argCount = l_args.Length;
            // Starts at 1 to skip the program path. Each '+connect_lobby' followed by a value
            // stores that value, so with several the last one wins; a trailing flag with no value
            // is ignored.
            for (int l_counter = 1; l_counter < l_argCount; l_counter++)
            {
                if (l_args[l_counter] == "+connect_lobby" && l_counter + 1 < l_argCount)
                {
                    BootConfig.Instance.LobbyToJoin = l_args[l_counter + 1];
                }
            }
        }

        ScreenSettings.DetermineStartupResolution(); //need to do this before unity messes up the resolution

        UnityEngine.SceneManagement.Scene l_scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(BootSceneName);
        if (l_scene.IsValid())
        {
            // The time scale is applied only on the boot-scene path.
            UnityEngine.Time.timeScale = BootConfig.Instance.TimeScale;

            //This is the start of the boot game process. Waiting for debugger etc.
            m_instance.BootGame();
        }
        else
        {
            // Debug pickup on the sandbox scene, start it as root (if specified)
            if (BootConfig.Instance.SandboxMode)
            {
                var l_go = new UnityEngine.GameObject("TimeUpdater");
                l_go.AddComponent<GameTimeSandboxUpdater>();
            }
            else
            {
                GameManager.LoadRootScene(true);
            }
        }
    }


    /// <summary>
    /// Resets the static timing fields and registers this object as the instance that
    /// OnInitialSceneLoaded uses.
    /// </summary>
    public void Awake()
    {
        m_waitingForDebugger = false;
        m_timeSinceBoot = 0.0f;

        m_instance = this;
    }

    /// <summary>
    /// States advance one per frame. BootGame sets eInitialisingPlugIns, the next frame moves to
    /// eDone because PlatformPlugInsInitialised returns true, and the frame after that loads the
    /// root scene. m_bootState starts at eIdle, its first value.
    /// </summary>
    public void Update()
    {
        switch (m_bootState)
        {
            case BootState.eIdle:
                break;

            case BootState.eWaitingForDebugger:
                bool l_startRequested = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton0) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.A) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Space) || UnityEngine.Input.GetMouseButtonDown(0);
                if (l_startRequested || m_timeSinceBoot > m_timeToWait )
                {
                    BootGame();
                }
                else
                {
                    // The child's spin slows linearly to zero over m_timeToWait: with speed 20 and
                    // a 4-second wait, at 2 seconds it turns 10 degrees that frame.
                    float l_startRotation = m_startRotationSpeed * (1.0f - UnityEngine.Mathf.Clamp01(m_timeSinceBoot / m_timeToWait));
                    transform.GetChild(0).transform.Rotate(UnityEngine.Vector3.up, l_startRotation);
                }
                break;

            case BootState.eInitialisingPlugIns:
                if (PlatformPlugInsInitialised())
                {
                    m_bootState = BootState.eDone;
                }
                break;

            // The root scene is loaded once: the state goes back to idle before the load.
            case BootState.eDone:
                m_bootState = BootState.eIdle;
                LoadRootScene();
                break;
        }

        // Counts up every frame in every state, including after booting.
        m_timeSinceBoot += UnityEngine.Time.deltaTime;
    }

    public float m_timeToWait = 0.0f;
    public float m_startRotationSpeed = 20.0f;
    public static bool m_waitingForDebugger = false;
    public static float m_timeSinceBoot = 0.0f;

    private enum BootState
    {
        eIdle,
        eWaitingForDebugger,
        eInitialisingPlugIns,
        eDone,
    }

    private BootState m_bootState;

    private void BootGame()
    {
        InitialisePlatformPlugIns();
    }

    private void InitialisePlatformPlugIns()
    {
        m_bootState = BootState.eInitialisingPlugIns;
    }

    private bool PlatformPlugInsInitialised()
    {
        return true;
    }

    /// <summary>
    /// After loading, unused assets are released and a full garbage collection is forced.
    /// </summary>
    private void LoadRootScene()
    {
        GameManager.LoadRootScene(false);

        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private static BootController m_instance = null;
}
