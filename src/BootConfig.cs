/*
 * Holds boot-time settings in a config asset. Initialise loads the asset by name, or creates it,
 * and stores it in a static field that Instance returns, so Instance is null until Initialise has
 * run. Each property exposes one serialized field, and three of them have no setter, so those
 * values can only come from the asset. LobbyToJoin is the one runtime-only value, which
 * BootController fills from the command line.
 */
using Engine;
using Gameplay.Mutator;
using OnlineServices;
using UnityEngine;

[GameAsset(GameAssetLoadType.eLoadAtBoot, FriendlyName = "Boot")]
public class BootConfig : ConfigObject
{
    /// <summary>
    /// Set only by Initialise; nothing resets it.
    /// </summary>
    private static BootConfig s_instance = null;

    public static BootConfig Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// BootController calls this before it reads any setting, and it must run before any use of
    /// Instance.
    /// </summary>
    public static void Initialise()
    {
        s_instance = LoadOrCreate<BootConfig>("BootConfig");
    }

    public bool WaitForDebugger
    {
        get { return m_waitForDebugger; }
        set { m_waitForDebugger = value;}
    }
    public float TimeScale
    {
        get { return m_timeScale; }
        set { m_timeScale = value; }
    }
    public bool SandboxMode
    {
        get { return m_sandboxMode; }
        set { m_sandboxMode = value; }
    }
    public bool FramerateMonitorEnabled
    {
        get { return m_framerateMonitorEnabled; }
        set { m_framerateMonitorEnabled = value; }
    }
    public Engine.StringArray VehiclesToLoad
    {
        get { return m_vehiclesToLoad; }
        set { m_vehiclesToLoad = value; }
    }
    public MutatorArray MutatorArray
    {
        get { return m_mutatorArray; }
        set { m_mutatorArray = value; }
    }

    
    public bool UiDebugOverlayEnabled
    {
        get { return m_uiDebugOverlayEnabled; }
        set { m_uiDebugOverlayEnabled = value; }
    }
    public bool ShowDebugModeInLists
    {
        get{ return m_showDebugModeInLists; }
        set { m_showDebugModeInLists = value; }
    }
    public ServerType ServerEnvionment
    {
        get { return m_serverEnvironment; }
        set { m_serverEnvironment = value; }
    }
    /// <summary>
    /// This is an auto-property rather than a serialized field, so Unity does not save it in the
    /// asset. It starts null each run and is set from the +connect_lobby argument.
    /// </summary>
    public string LobbyToJoin
    {
        get; set;
    }
    public bool UseLANMatchmaking
    {
        get { return m_UseLANMatchmaking; }
        set { m_UseLANMatchmaking = value; }
    }

    /// <summary>
    /// Read-only here; its value can only be changed in the asset.
    /// </summary>
    public bool DisableNetworkTimeout
    {
        get { return m_DisableNetworkTimeout; }
    }

    public bool UseRealMatchMakingInUI
    {
        get { return m_EnableRealMatchmakingInUI; }
        set { m_EnableRealMatchmakingInUI = value; }
    }

    public bool RankedMatchingAlllowsAi
    {
        get { return m_rankedMatchingAlllowsAi; }
        set { m_rankedMatchingAlllowsAi = value; }
    }

    public string ForceMatchMakingGameType
    {
        get { return m_ForceMatchMakingGameType; }
        set { m_ForceMatchMakingGameType = value; }
    }

    public bool UseDebugMatchMaking
    {
        get { return m_UseDebugMatchMaking; }
        set { m_UseDebugMatchMaking = value; }
    }

    public bool EnableAI
    {
        get { return m_enableAI; }
        set { m_enableAI = value; }
    }
    public string FrontendWorld
    {
        get { return m_frontendWorld; }
        set { m_frontendWorld = value; }
    }
    public bool DisablePadRumble
    {
        get { return m_disablePadRumble; }
        set { m_disablePadRumble = value; }
    }
    public bool AllowInputWithoutFocus
    {
        get { return m_allowInputWithoutFocus; }
        set { m_allowInputWithoutFocus = value; }
    }
    public string SteamIDOverride
    {
        get { return m_steamIDOverride; }
        set { m_steamIDOverride = value; }
    }
    public ErrorHandlerOptions ErrorHandlerOptions
    {
        get { return m_errorHandlerOptions; }
        set { m_errorHandlerOptions = value; }
    }

    public bool EnablePlayerInactivity
    {
         get { return m_enablePlayerInactivity; }
    }

    public bool DisablePauseOnLostFocus
    {
        get { return m_DisablePauseOnLostFocus; }
    }

    [SerializeField]
    bool m_waitForDebugger = false;
    /// <summary>
    /// BootController copies this into Time.timeScale, but only when the boot scene is present.
    /// </summary>
    [SerializeField]
    float m_timeScale = 1.0f;
    /// <summary>
    /// When true and the boot scene is not loaded, BootController creates a GameTimeSandboxUpdater
    /// instead of loading the root scene.
    /// </summary>
    [SerializeField]
    bool m_sandboxMode = false;
    [SerializeField]
    bool m_framerateMonitorEnabled = true;
    [SerializeField]
    Engine.StringArray m_vehiclesToLoad = new Engine.StringArray(1); //default size of 1, then a max vehicle count
    [SerializeField]
    MutatorArray m_mutatorArray = new MutatorArray(0);
    [SerializeField]
    bool m_uiDebugOverlayEnabled = true;
    [SerializeField]
    bool m_showDebugModeInLists = false;
    /// <summary>
    /// Exposed through ServerEnvionment; defaults to SIT.
    /// </summary>
    [SerializeField]
    ServerType m_serverEnvironment = ServerType.SIT;
    [SerializeField]
    bool m_UseLANMatchmaking = false;   // Used to make both clients connect to same matchmaking service
    [SerializeField]
    bool m_EnableRealMatchmakingInUI = false;
    [SerializeField]
    bool m_rankedMatchingAlllowsAi = false;
    [SerializeField]
    string m_ForceMatchMakingGameType;
    [SerializeField]
    bool m_UseDebugMatchMaking = false;
    [SerializeField]
    bool m_enableAI = true;
    [SerializeField]
    string m_frontendWorld = "";
    [SerializeField]
    bool m_disablePadRumble = false;
    [SerializeField]
    bool m_allowInputWithoutFocus = false;
    [SerializeField]
    string m_steamIDOverride = "";
    [SerializeField]
    bool m_enablePlayerInactivity = false;
    [SerializeField]
    bool m_DisableNetworkTimeout = false;
    [SerializeField]
    bool m_DisablePauseOnLostFocus = false;

    [SerializeField]
    ErrorHandlerOptions m_errorHandlerOptions = new ErrorHandlerOptions();

}
