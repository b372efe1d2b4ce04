/*
 * Keeps one player's identity, connection state, input devices and persisted data, for local,
 * remote, NPC and guest players alike. Each constructor picks a DataOwnerType and builds a
 * DataAccessManager that calls back into this object for platform id, net id and authority. The
 * main constructor also subscribes to that manager's cloud, platform and network-shared events, so
 * a successful read flows back into the handlers here, and a cloud read then applies rumble, key
 * mapping and audio options. Update polls input providers, writes platform data for the local lead
 * and tracks connection against the bound MMNetworkProxy. BindToNetworkProxy attaches a network
 * identity, and ConvertPersonaToLocallyOwnedNPC rebuilds the data manager so a remote player
 * becomes a locally driven NPC.
 */
using Engine;
using Engine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.DataAccessSystem;
using UnityEngine;
using OnlineServices;
using Gameplay;
using Multiplayer;
using UnityEngine.Networking;
using Game;
using GameDesign;
using UI;

namespace Player
{
    // A Persona is data only class which could be served by and represented locally or remotely.
    // It currently encapsulates all the data that needs to be made persistent for a player.
    public class Persona
    {
        /// <summary>
        /// Replaced wholesale by ConvertPersonaToLocallyOwnedNPC, so a reference taken earlier
        /// through DataManager keeps pointing at the old manager after a conversion.
        /// </summary>
        Engine.DataAccessSystem.DataAccessManager m_dataManager;
        /// <summary>
        /// Null until BindToNetworkProxy and cleared again by DisconnectFromNetwork;
        /// NetworkInstanceId, IsNetworkHost, Update and TriggerNetworkSync all test it for null
        /// before use.
        /// </summary>
        Multiplayer.MMNetworkProxy m_networkProxy;

        // the persona needs to know if it is local or network so it knows
        // what DataAccessObjects it has. A network persona does not have a platform object
        // or a local can't have a network shared one. e.g.

        protected bool m_isLocal;       //means this persona is controlling the server side representation
        /// <summary>
        /// Changed only through SetLead; TriggerPlatformWrite writes platform data only while this
        /// is true.
        /// </summary>
        protected bool m_isLocalLead;   //if the local split screen players are moving together it's always the leader
        /// <summary>
        /// A guest is never an NPC: IsNPC checks this flag first, even when an NPC description
        /// index is also set.
        /// </summary>
        protected bool m_isGuest;

        /// <summary>
        /// -1 means not an NPC; any other value is handed to DOPlatformNPC.SetCurrentID as the NPC
        /// id.
        /// </summary>
        protected int m_npcDescriptionIndex = -1;
        /// <summary>
        /// Stays -1 until BindToNetworkProxy copies the proxy's PlayerControllerID.
        /// </summary>
        protected short m_playerControllerId = -1;

        /// <summary>
        /// Set by SetConnectionFlags and cleared by DisconnectFromNetwork or ResetConnectionInfo.
        /// </summary>
        protected bool m_isConnected;

        /// <summary>
        /// Stays true after a disconnect, which is what lets LostConnection report a dropped
        /// connection.
        /// </summary>
        protected bool m_wasConnectedOnce;
        /// <summary>
        /// While false, the next TriggerNetworkSync sends even if the manager reports the data as
        /// in sync; DisconnectFromNetwork clears it so a reconnect resends.
        /// </summary>
        protected bool m_networkDataSynced;

        // platform id is the unique string of the player. steam, xbox or anonymous
        protected PlatformID m_platformID;
        /// <summary>
        /// Holds the previous platform id after BindToNetworkProxy or NPC conversion replaces it;
        /// only ToString reads it here.
        /// </summary>
        protected PlatformID m_oldPlatformID;

        // network id. for connected personas this is their netid.
        // for non-connected, we generate them an id from our local id gen to maintain a constant set of ids for spawned objects etc
        protected uint m_localId; 
        /// <summary>
        /// Static, so the counter is shared by every persona; the post-increment gives the first
        /// persona 1 and the next 2. The copy constructor reuses its source's id instead of drawing
        /// one.
        /// </summary>
        static protected uint m_localIDGen = 1;        

        /// <summary>
        /// Created by the main constructor and by NPC conversion; the copy constructor leaves it
        /// null.
        /// </summary>
        protected Game.PadRumbleEffectPlayer m_padRumbleEffectPlayer;
        protected bool m_padRumbleEnabled;
        /// <summary>
        /// Number of outstanding requests to keep rumble inactive. Starting at 1 means rumble stays
        /// inactive until a first SetPadRumbleActive(true) brings it to 0.
        /// </summary>
        private int m_padRumbleInactiveRequestCount = 1;

        private InputCollector m_inputCollector;
        /// <summary>
        /// The provider most recently activated, set by Update or SetLastInputToKeyboard; Update
        /// marks prompts dirty when it changes.
        /// </summary>
        private InputProvider m_lastInput;

        public DateTime LastVoiceDataReceivedTime;

        /// <summary>
        /// Set once a cloud read finishes successfully and never cleared in this class.
        /// </summary>
        private bool m_cloudLoaded;

        /// <summary>
        /// Set by a successful network-shared read; NetworkedSharedReadOnce counts local personas
        /// as read regardless.
        /// </summary>
        private bool m_networkedSharedReadOnce;

        public Persona(PlatformID platformID, bool isLocal, int npcDescriptionIndex, bool isGuest = false)
        {
            // A fresh local id; PersonaID returns it while the persona is not connected.
            m_localId = m_localIDGen++;

            m_isLocal = isLocal;
            m_npcDescriptionIndex = npcDescriptionIndex;
            m_isGuest = isGuest;

            m_platformID = platformID;
            m_oldPlatformID = platformID;

            // Precedence is guest, then NPC, then local lead, else the plain remote type. For
            // example isLocal true with npcDescriptionIndex 3 gives PersonaNPC, and isGuest true
            // with index 3 gives PersonaGuest.
            DataOwnerType ownerType = DataOwnerType.Persona;
            if (isGuest)
            {
                ownerType = DataOwnerType.PersonaGuest;
            }
            else if (m_npcDescriptionIndex != -1)
            {
                ownerType = DataOwnerType.PersonaNPC;
            }
            else if (isLocal)
            {
                ownerType = DataOwnerType.PersonaLeadPlayer;
            }

            // The manager gets delegates rather than values, so it always sees the current
            // platform id, net id and authority, including after BindToNetworkProxy or NPC
            // conversion change them. GetPlatformId fills both string parameters.
            m_dataManager = new DataAccessManager(ownerType,
                                                    new Func<string>(GetPlatformId),
                                                    new Func<uint>(GetNetId),
                                                    new Func<bool>(GetAuthority),
                                                    new Func<string>(GetPlatformId));

            // Each of these handlers ignores every event except a successful ReadFinish.
            m_dataManager.RegisterToEvents(DataObjectTypes.Cloud, new DataObject.OnDataObjectDelegate(OnCloudEvent));
            m_dataManager.RegisterToEvents(DataObjectTypes.Platform, new DataObject.OnDataObjectDelegate(OnPlatformEvent));
            m_dataManager.RegisterToEvents(DataObjectTypes.NetworkShared, new DataObject.OnDataObjectDelegate(OnNetworkSharedEvent));

            m_dataManager.Initialise();

            m_inputCollector = new InputCollector();

            m_wasConnectedOnce = false;
            m_isConnected = false;

            m_padRumbleEffectPlayer = new Game.PadRumbleEffectPlayer();

            // The subscription keeps a reference to this persona inside GameStateLevel until
            // OnDestroy removes it.
            GameStateLevel.Instance().OnGamePauseStateChanged += OnGamePauseStateChanged;

            // Guests and NPCs both point the platform object at the description index. The
            // explicit cast throws InvalidCastException if the manager built any other platform
            // object for these owner types.
            if (isGuest == true)
            {
                DOPlatformNPC platformObj = (DOPlatformNPC)m_dataManager.DataObjectArray[(int)DataObjectTypes.Platform];
                platformObj.SetCurrentID(m_npcDescriptionIndex);
            }
            else if (IsNPC)
            {
                DOPlatformNPC platformObj = (DOPlatformNPC)m_dataManager.DataObjectArray[(int)DataObjectTypes.Platform];
                platformObj.SetCurrentID(m_npcDescriptionIndex);

                // update the titleid to be the one being now configured on the client currently editing the tag
                DAOPlayerCustomisation playerCustomisationDAO = GetDAO<DAOPlayerCustomisation>();
                // NPCs take their title from the AIProperties asset instead of any loaded
                // customisation.
                playerCustomisationDAO.SelectedTitleUnlockId = GameAssetSystem.GetAsset<AIProperties>().TitleUnlockID;
            }
        }

        // copy constructor for duplicating local split screen players
        public Persona(Persona src)
        {
            // Keeps the source's local id, so while unconnected the clone and the source report
            // the same PersonaID.
            m_localId = src.m_localId;

            m_isLocal = src.m_isLocal;
            m_npcDescriptionIndex = src.m_npcDescriptionIndex;
            m_isGuest = src.m_isGuest;

            m_platformID = src.m_platformID;
            m_oldPlatformID = src.m_oldPlatformID;

            // The clone has its own manager, but the loop below adds the source's DAO instances
            // themselves, so a change made through either persona is seen by both.
            m_dataManager = new DataAccessManager(DataOwnerType.PersonaClone,
                                                    new Func<string>(GetPlatformId),
                                                    new Func<uint>(GetNetId),
                                                    new Func<bool>(GetAuthority),
                                                    new Func<string>(GetPlatformId));

            List<DataAccessObject> daoList = src.m_dataManager.DataAccessList;
            int count = daoList.Count;
            for (int i = 0; i < count; ++i)
            {
                // Null entries are skipped, so the clone's list can be shorter than the source's.
                if (daoList[i] != null)
                {
                    m_dataManager.DataAccessList.Add(daoList[i]);
                }
            }

            m_dataManager.Initialise();

            // The input collector is shared with the source by reference, not duplicated.
            m_inputCollector = src.m_inputCollector;

            // A clone starts disconnected, has no rumble player, and registers no data or pause
            // handlers.
            m_wasConnectedOnce = false;
            m_isConnected = false;

            m_padRumbleEffectPlayer = null;

            if (IsNPC == true)
            {
                // update the titleid to be the one being now configured on the client currently editing the tag
                DAOPlayerCustomisation playerCustomisationDAO = GetDAO<DAOPlayerCustomisation>();
                playerCustomisationDAO.SelectedTitleUnlockId = GameAssetSystem.GetAsset<AIProperties>().TitleUnlockID;
            }
        }

        /// <summary>
        /// Looks the DAO up in the current manager, so after NPC conversion it returns the new
        /// manager's instance.
        /// </summary>
        public T GetDAO<T>() where T : DataAccessObject, new()
        {
            return m_dataManager.GetDAO<T>();
        }

        /// <summary>
        /// Marks every DAO desynced on all flags so the write below covers everything.
        /// NumberOfSaves is bumped before the write so the new count is part of the saved data.
        /// </summary>
        public void TriggerCloudSave()
        {
            List<DataAccessObject> daoList = m_dataManager.DataAccessList;
            int count = daoList.Count;
            for (int i = 0; i < count; ++i)
            {
                daoList[i].MarkAsDesync(DataAccessPropertyFlags.All);
            }

            // Increment the save always on this save
            DAOPlayerStats statsDAO = GetDAO<DAOPlayerStats>();
            ++statsDAO.NumberOfSaves;

            // Tell the DAM to write the cloud new data, authored or shared.
            m_dataManager.Write(DataAccessPropertyFlags.CloudShared | DataAccessPropertyFlags.CloudAuthored | DataAccessPropertyFlags.ServerShared | DataAccessPropertyFlags.ServerAuthored, true);

        }

        /// <summary>
        /// Completion arrives asynchronously through OnCloudEvent, which applies the loaded
        /// options.
        /// </summary>
        public void TriggerCloudLoad()
        {
            // Tell the DAM to read the cloud from origin, authored or shared.
            m_dataManager.Read(DataAccessPropertyFlags.CloudShared | DataAccessPropertyFlags.CloudAuthored, false, forceOnSelf: false, forceOnOthers: true);
        }

        /// <summary>
        /// Completion arrives through OnPlatformEvent.
        /// </summary>
        public void TriggerPlatformLoad()
        {
            // Tell the Platform DAO to read platform from origin, authored or shared.
            m_dataManager.Read(DataAccessPropertyFlags.Platform, false, forceOnSelf: false, forceOnOthers: true);
        }

        public DataAccessManager DataManager
        {
            get { return m_dataManager; }
        }

        public MMNetworkProxy NetworkProxy
        {
            get { return m_networkProxy; }
        }

        /// <summary>
        /// Returns NetworkInstanceId.Invalid while no proxy is bound.
        /// </summary>
        public NetworkInstanceId NetworkInstanceId
        {
            get { return m_networkProxy != null ? m_networkProxy.netId : NetworkInstanceId.Invalid; }
        }

        public short PlayerControllerId
        {
            get { return m_playerControllerId; }
        }

        public bool IsLocal { get { return m_isLocal; } }
        public bool IsLocalLead { get { return m_isLocalLead; } }

        public bool IsNPC { get { return m_isGuest == false && m_npcDescriptionIndex != -1; } }
        public bool IsGuest { get { return m_isGuest; } }

        public int NpcDescriptionIndex { get { return m_npcDescriptionIndex; } }

        /// <summary>
        /// Reads a static session token, so every persona reports the same value.
        /// </summary>
        public bool IsLoggedIn { get { return Account.SessionToken != null; } }
        public bool IsConnected { get { return m_isConnected; } }

        /// <summary>
        /// The getter reports false whenever no proxy is bound, whatever the lobby DAO holds; the
        /// setter writes the lobby DAO even without a proxy.
        /// </summary>
        public bool IsNetworkHost
        {
            get { return m_networkProxy == null ? false : GetDAO<DAOLobby>().IsHost; }
            set { GetDAO<DAOLobby>().IsHost = value; }
        }

        /// <summary>
        /// True only after a connection existed and then dropped: connect sets both flags,
        /// disconnect clears only m_isConnected.
        /// </summary>
        public bool LostConnection { get { return m_wasConnectedOnce && !m_isConnected; } }

        public PlatformID PlatformID { get { return m_platformID; } }

        /// <summary>
        /// The net id while connected, otherwise the local id from m_localIDGen.
        /// </summary>
        public uint PersonaID { get { return m_isConnected ? NetworkInstanceId.Value : m_localId; } }

        /// <summary>
        /// Returns -1 when the manager has no lobby DAO.
        /// </summary>
        public int LobbyIndex
        {
            get
            {
                DAOLobby lobby = GetDAO<DAOLobby>();
                if (lobby != null)
                {
                    return lobby.LobbyIndex;
                }
                return -1;
            }
        }

        public InputCollector InputCollector { get { return m_inputCollector; } }
        public InputProvider LastInput { get { return m_lastInput; } }
        public bool CloudLoaded { get { return m_cloudLoaded; } }
        /// <summary>
        /// A local persona authors its own network-shared data, so it counts as read at once.
        /// </summary>
        public bool NetworkedSharedReadOnce
        {
            get
            {
                return IsLocal || m_networkedSharedReadOnce;
            }
        }

        /// <summary>
        /// Empty string when there is no lobby DAO.
        /// </summary>
        public string GetName()
        {
            DAOLobby lobby = m_dataManager.GetDAO<DAOLobby>();
            string name = string.Empty;
            if (lobby != null)
            {
                name = lobby.m_truncatedName;
            }
            return name;
        }

        /// <summary>
        /// Also used as a DataAccessManager callback.
        /// </summary>
        public string GetPlatformId()
        {
            return PlatformID.ToString();
        }

        /// <summary>
        /// Gives the value of NetworkInstanceId.Invalid while no proxy is bound.
        /// </summary>
        public uint GetNetId()
        {
            return NetworkInstanceId.Value;
        }

        /// <summary>
        /// Authority is the same as being local.
        /// </summary>
        public bool GetAuthority()
        {
            return m_isLocal;
        }

        /// <summary>
        /// Acts only on a change, so repeated calls with the same value never add the rumble player
        /// twice or remove it when absent.
        /// </summary>
        public void SetPadRumbleEnabled(bool enabled)
        {
            if (enabled != m_padRumbleEnabled)
            {
                if (enabled)
                {
                    m_inputCollector.AddEffectPlayer(m_padRumbleEffectPlayer);
                }
                else
                {
                    m_inputCollector.RemoveEffectPlayer(m_padRumbleEffectPlayer);
                }
                m_padRumbleEnabled = enabled;
            }
        }

        /// <summary>
        /// Counts inactive requests. From the initial 1: pausing (false) gives 2; one unpause gives
        /// 1, still inactive; a second true gives 0 and activates. A true at 0 changes nothing, so
        /// the count never drops below zero, and the collector is told only when the active state
        /// flips.
        /// </summary>
        public void SetPadRumbleActive( bool active )
        {
            if (m_inputCollector != null)
            {
                bool previouslyActive = m_padRumbleInactiveRequestCount == 0;

                if ( !active )
                {
                    m_padRumbleInactiveRequestCount++;
                }
                else if ( !previouslyActive )
                {
                    m_padRumbleInactiveRequestCount--;
                }

                bool nowActive = m_padRumbleInactiveRequestCount == 0;

                if (previouslyActive != nowActive)
                {
                    m_inputCollector.SetEffectPlayerActive(typeof(Game.PadRumbleEffectPlayer), active);
                }
            }
        }

        /// <summary>
        /// Reports the rumble player's own state, not the request count.
        /// </summary>
        public bool IsPadRumbleActive()
        {
            return m_padRumbleEffectPlayer.IsActive();
        }

        /// <summary>
        /// Leaves m_lastInput unchanged when the collector has no keyboard provider.
        /// </summary>
        public void SetLastInputToKeyboard()
        {
            InputProvider keyboard = m_inputCollector.GetFirstInputProviderOfType(GameInputModule.eDeviceType.Keyboard);
            if (keyboard != null)
            {
                m_lastInput = keyboard;
            }
        }

        /// <summary>
        /// Acts on the collector's last valid input, which is kept apart from m_lastInput.
        /// </summary>
        public void SetLastValidInputToNull()
        {
            m_inputCollector.ClearLastValidInput();
        }

        public void SetLastValidInput(InputProvider provider)
        {
            m_inputCollector.SetLastValidInput(provider);
        }

        public void OnNetworkSharedEvent(DataObject.DataObjectEvent e, bool withSuccess)
        {
            if (e == DataObject.DataObjectEvent.ReadFinish && withSuccess)
            {
                m_networkedSharedReadOnce = true;
            }
        }

        /// <summary>
        /// A successful platform read is followed by a second Read of the platform flags, forced on
        /// this persona and others, with refreshWhenNeeded false.
        /// </summary>
        public void OnPlatformEvent(DataObject.DataObjectEvent e, bool withSuccess)
        {
            if (e == DataObject.DataObjectEvent.ReadFinish && withSuccess)
            {
                DataManager.Read(DataAccessPropertyFlags.Platform, forceOnSelf: true, forceOnOthers: true, refreshWhenNeeded: false);
            }
        }

        /// <summary>
        /// After a successful cloud read: a forced read of the cloud flags, then rumble, joypad
        /// mapping and keybindings from the options DAO, then m_cloudLoaded. Audio, the owner check
        /// and the first save apply only to the local lead owner type.
        /// </summary>
        public void OnCloudEvent(DataObject.DataObjectEvent e, bool withSuccess)
        {
            if (e == DataObject.DataObjectEvent.ReadFinish && withSuccess)
            {
                DataManager.Read(DataAccessPropertyFlags.CloudShared | DataAccessPropertyFlags.CloudAuthored, forceOnSelf: true, forceOnOthers: true, refreshWhenNeeded: false);

                DAOPlayerOptions optionsDAO = GetDAO<DAOPlayerOptions>();
                DAOPlayerStats statsDAO = GetDAO<DAOPlayerStats>();

                bool enable = optionsDAO.PadRumbleEnabled;
                SetPadRumbleEnabled(enable);

                InputCollector.SetMappingId( optionsDAO.joypadConfigurationID );
                optionsDAO.SetupCustomkeybindings();

                m_cloudLoaded = true;

                if (DataManager.OwnerType == DataOwnerType.PersonaLeadPlayer)
                {
                    optionsDAO.ApplyAudio();

                    // When the progression DAO's stored owner id differs from this persona's
                    // platform id, the loaded cloud data is invalidated and reset.
                    if (GetPlatformId() != GetDAO<DAOPlayerProgression>().OwnerId)
                    {
                        m_dataManager.Invalidate(DataAccessPropertyFlags.CloudShared | DataAccessPropertyFlags.CloudAuthored);
                        m_dataManager.Reset(DataAccessPropertyFlags.CloudShared | DataAccessPropertyFlags.CloudAuthored);
                    }

                    // If this profile has never been saved to the cloud before, save it now.
                    // Pick up settings from a new profile
                    if (statsDAO.NumberOfSaves == 0)
                    {
                        TriggerCloudSave();
                    }
                }
            }
        }

        /// <summary>
        /// The NPC-conversion test has to run before m_npcDescriptionIndex is overwritten below. It
        /// reads the proxy's creation params, while the assignment uses the proxy's
        /// NpcDescriptionIndex.
        /// </summary>
        public void BindToNetworkProxy(MMNetworkProxy networkProxy)
        {
            if (networkProxy == null)
            {
                MPDebug.LogWarning("[Persona.ConfigureWithConnection] NetworkProxy is NULL!");
            }

            bool conversionToNPC = false;

            if (m_npcDescriptionIndex == -1 && networkProxy.PersonaCreationParams.m_npcDescriptionIndex != -1)
            {
                conversionToNPC = true;
            }

            m_networkProxy = networkProxy;

            m_playerControllerId = networkProxy.PlayerControllerID;

            // The current id is saved as the old one before the proxy's id replaces it.
            m_oldPlatformID = m_platformID;
            m_platformID = new PlatformID(networkProxy.NewPlatformID);

            // Assigned before ConvertRemoteToNPC runs, which passes this index to SetCurrentID.
            m_npcDescriptionIndex = networkProxy.NpcDescriptionIndex;

            if (conversionToNPC == true)
            {
                ConvertRemoteToNPC();
            }
            
            // Marks the persona connected at once; Update also does this while a proxy is bound
            // and the network is active.
            SetConnectionFlags();

            // A back-reference so the proxy can reach this persona.
            m_networkProxy.BoundPersona = this;

            // Only for the local player's client connection that the network layer does not yet
            // consider ready.
            if(m_networkProxy.isLocalPlayer && m_networkProxy.isClient && !m_networkProxy.connectionToServer.isReady)
            {
                //this is a hack to submit the required client ready message before host migration takes place
                //if we have already requested to be ready for the client scene, unity wasn't aware the connection was ready and might reset it before host migration completes when we get the onclientready callback
                ClientScene.Ready(m_networkProxy.connectionToServer);
            }
        }

        /// <summary>
        /// Switches the manager to the NPC owner type and puts a new DOPlatformNPC in the platform
        /// slot. The platform handler is registered again for the replaced slot, and cloud-authored
        /// data in three DAOs is reset to defaults. The platform load at the end reports back
        /// through OnPlatformEvent.
        /// </summary>
        private void ConvertRemoteToNPC()
        {
            m_dataManager.OwnerType = DataOwnerType.PersonaNPC;
            m_dataManager.DataObjectArray[(int)DataObjectTypes.Platform] = null;
            DOPlatformNPC newPlatformDAO = DOPlatform.GetPlatformDataObject(m_dataManager, true, false) as DOPlatformNPC;
            m_dataManager.DataObjectArray[(int)DataObjectTypes.Platform] = newPlatformDAO;

            m_dataManager.RegisterToEvents(DataObjectTypes.Platform, new DataObject.OnDataObjectDelegate(OnPlatformEvent));

            // Initialised before SetCurrentID, matching the order the constructors follow (manager
            // initialised, then the id set).
            newPlatformDAO.Initialise();
            newPlatformDAO.SetCurrentID(m_npcDescriptionIndex);
            
            // these DAOs won't be replicated due to the new netid, so we should init them to some sensible default values so we don't have unset 
            // data causing issue (DAPlayerCustomisation->npcTitle, DAOPlayerProgression->author, DAOPlayerSeason->author, etc)
            DAOPlayerCustomisation customisationDAO = GetDAO<DAOPlayerCustomisation>();
            customisationDAO.Reset(DataAccessPropertyFlags.CloudAuthored);
            customisationDAO.SelectedTitleUnlockId = GameAssetSystem.GetAsset<AIProperties>().TitleUnlockID;

            DAOPlayerProgression progressionDAO = GetDAO<DAOPlayerProgression>();
            progressionDAO.Reset(DataAccessPropertyFlags.CloudAuthored);

            DAOPlayerSeason seasonDAO = GetDAO<DAOPlayerSeason>();
            seasonDAO.Reset(DataAccessPropertyFlags.CloudAuthored);

            TriggerPlatformLoad();
        }

        // this is called from player manager for each local player on a persona
        public void Update()
        {
            // Called per local player; input is polled first, then platform data is written, then
            // the connection state is checked.
            GameManager gameManager = GameManager.Instance();
            PersonaManager personaManager = gameManager.GetGameModule< PersonaManager >();

            if (InputCollector != null)
            {
                InputCollector.Update(personaManager.HasFocus);

                List<InputProvider> currentProviders = InputCollector.GetCurrentProviders();
                int count = currentProviders.Count;
                InputProvider disconnectingProvider = null;

                // Every provider is scanned. If several report disconnection in one update, only
                // the last one found is passed to the pad-removal UI.
                for (int index = 0; index < count; index++)
                {
                    InputProvider currentProvider = currentProviders[index];
                    if (currentProvider != null)
                    {
                        if (currentProvider.IsDisconnected() == true)
                        {
                            disconnectingProvider = currentProvider;
                        }

                        // The prompt is marked dirty only when this provider's activation actually
                        // changes m_lastInput.
                        InputProvider lastInput = m_lastInput;
                        if (currentProvider.ActivatedThisFrame())
                        {
                            m_lastInput = currentProvider;
                        }
                        if (lastInput != m_lastInput)
                        {
                            Engine.UI.OverlaySystem.Instance().SetPromptDirty();
                        }
                    }
                }

                if (disconnectingProvider != null)
                {
                    // Reported once, after the scan has finished.
                    UiPadRemoval.Instance().TriggerDisconnect(this, disconnectingProvider);
                }
            }

            TriggerPlatformWrite();

            // With a proxy and an active network the persona is marked connected. Otherwise a
            // persona that was connected is disconnected; m_wasConnectedOnce stays true, so
            // LostConnection becomes true.
            if (m_networkProxy != null && NetworkManager.singleton.isNetworkActive == true)
            {
                if (m_isConnected == false)
                {
                    SetConnectionFlags();
                }
            }
            else
            {
                if (m_wasConnectedOnce == true && m_isConnected == true)
                {
                    DisconnectFromNetwork();
                }
            }
        }

        // DAO's are updated locally but only written by the lead player to synchronise local players
        public void TriggerPlatformWrite()
        {
            // Only the local lead writes, and only when the platform data is out of sync.
            if (IsLocalLead == true)
            {
                DataAccessPropertyFlags cloudFlags = DataAccessPropertyFlags.Platform;
                if (DataManager.ComputeSyncStatus(cloudFlags, false) == false)
                {
                    DataManager.Write(cloudFlags, true);
                }
            }
        }

        /// <summary>
        /// Non-local personas write only when force is set.
        /// </summary>
        public void TriggerSignalSync( DataAccessPropertyFlags signalFlag, bool force = false )
        {
            if (IsLocal || force)
                DataManager.Write(signalFlag, true);
        }

        /// <summary>
        /// Writes network-shared data and sends its blob to the host. The first call after a
        /// connect always sends, because m_networkDataSynced starts false.
        /// </summary>
        public void TriggerNetworkSync()
        {
            if (m_networkProxy != null && NetworkManager.singleton.isNetworkActive == true)
            {
                if (IsLocal == true)
                {
                    MessageType message = MessageType.ClientPersonaUpdated_NetShared;
                    DataObjectTypes objectType = DataObjectTypes.NetworkShared;
                    DataAccessPropertyFlags networkFlags = DataAccessPropertyFlags.NetworkShared;

                    if (m_networkDataSynced == false || DataManager.ComputeSyncStatus(networkFlags, false) == false)
                    {
                        m_networkDataSynced = true;
                        DataManager.Write(networkFlags, true);

                        // The as-cast gives null if the network-shared slot holds a different
                        // object type.
                        DONetworked networkObject = DataManager.DataObjectArray[(int)objectType] as DONetworked;
                        MMNetworkProxy.SendToHost((short)message, networkObject.NetworkDataBlob);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the pause subscription made in the main constructor, stops input effects, then
        /// shuts the data manager down.
        /// </summary>
        public void OnDestroy()
        {
            GameStateLevel.Instance().OnGamePauseStateChanged -= OnGamePauseStateChanged;
            if (InputCollector != null)
            {
                InputCollector.StopAllEffects();
            }
            DataManager.Shutdown();
        }

        private void SetConnectionFlags()
        {
            m_isConnected = true;
            m_wasConnectedOnce = true;
        }

        /// <summary>
        /// IsNetworkHost is cleared through its setter, which writes the lobby DAO even though the
        /// proxy is already null. m_wasConnectedOnce is left true.
        /// </summary>
        private void DisconnectFromNetwork()
        {
            m_networkDataSynced = false;
            m_isConnected = false;
            m_networkProxy = null;
            IsNetworkHost = false;
        }

        /// <summary>
        /// Clears both flags, so LostConnection reads false until the next connect.
        /// </summary>
        public void ResetConnectionInfo()
        {
            m_wasConnectedOnce = false;
            m_isConnected = false;
        }

        public void SetLead(bool isLead)
        {
            m_isLocalLead = isLead;
        }

        /// <summary>
        /// The Multiplayer list goes to the collector's local providers with true; every other list
        /// type goes to the main provider list with false.
        /// </summary>
        public void AddInputProvider(InputProvider inputProvider, GameInputModule.eInputType listId = GameInputModule.eInputType.SinglePlayer)
        {
            if (m_inputCollector == null)
            {
                MPDebug.LogWarning("Trying to AddInputProvider() on persona with a null InputCollector");
            }

            if (listId == GameInputModule.eInputType.Multiplayer)
            {
                m_inputCollector.AddLocalInputProvider(inputProvider, true);
            }
            else
            {
                m_inputCollector.AddInputProvider(inputProvider, false);
            }
        }

        public void RemoveInputProvider(InputProvider inputProvider, GameInputModule.eInputType listId = GameInputModule.eInputType.SinglePlayer)
        {
            if (m_inputCollector == null)
            {
                MPDebug.LogWarning("Trying to RemoveInputProvider() on persona with a null InputCollector");
            }

            if (listId == GameInputModule.eInputType.Multiplayer)
            {
                m_inputCollector.RemoveLocalInputProvider(inputProvider);
            }
            else
            {
                m_inputCollector.RemoveInputProvider(inputProvider);
            }
        }

        /// <summary>
        /// Returns false when there is no input collector.
        /// </summary>
        public bool HasInputProvider(InputProvider inputProvider, GameInputModule.eInputType listId = GameInputModule.eInputType.SinglePlayer)
        {
            if (m_inputCollector != null)
            {
                if (listId == GameInputModule.eInputType.Multiplayer)
                {
                    return m_inputCollector.HasLocalInputProvider(inputProvider);
                }
                else
                {
                    return m_inputCollector.HasInputProvider(inputProvider);
                }
            }
            return false;
        }
        /// <summary>
        /// Counts the local list for Multiplayer and the main list otherwise; returns 0 without a
        /// collector.
        /// </summary>
        public int GetNumProviders(GameInputModule.eInputType listId = GameInputModule.eInputType.SinglePlayer)
        {
            if (m_inputCollector != null)
            {
                if (listId == GameInputModule.eInputType.Multiplayer)
                {
                    List<InputProvider> providerList = m_inputCollector.GetLocalInputProviders();
                    return providerList.Count;
                }
                else
                {
                    List<InputProvider> providerList = m_inputCollector.GetInputProviders();
                    return providerList.Count;
                }
            }
            return 0;
        }

        // These methods are for converting a remote persona to a local controlled AI persona.
        public void ConvertPersonaToLocallyOwnedNPC(int localPlayerIndex, PlatformID newPlatformId, bool netSyncConversion)
        {

            // Lobby values are read from the old manager before it is replaced, because the new
            // manager has fresh DAOs. They are written back further down.
            int lobbyIndex = GetDAO<DAOLobby>().LobbyIndex;
            int spawnIndex = GetDAO<DAOLobby>().SpawnIndex;
            TeamManager.TeamID teamIndex = GetDAO<DAOLobby>().TeamChoice;
            int vehicleIndex = GetDAO<DAOLobby>().VehicleIndex;

            if (netSyncConversion == true)
            {
                // Only a net-synced conversion draws a new local id. Otherwise the persona keeps
                // its current local id.
                m_localId = m_localIDGen++; //allocate a local id. NPCs converted on host cannot maintain their netid
            }
            m_isLocal = true;
            m_isGuest = false;
            // The lobby index becomes the NPC description index, so the NPC platform object is
            // keyed by lobby slot.
            m_npcDescriptionIndex = lobbyIndex;

            m_oldPlatformID = m_platformID;
            m_platformID = newPlatformId;

            // reinitialise the data access manager to read from logic platform/cloud ids instead of network
            DataOwnerType ownerType = DataOwnerType.PersonaNPC;
            // A new manager under the NPC owner type. No event handlers are registered on it here.
            m_dataManager = new DataAccessManager(ownerType,
                                                    new Func<string>(GetPlatformId),
                                                    new Func<uint>(GetNetId),
                                                    new Func<bool>(GetAuthority),
                                                    new Func<string>(GetPlatformId));

            m_dataManager.Initialise();

            DOPlatformNPC platformObj = (DOPlatformNPC)m_dataManager.DataObjectArray[(int)DataObjectTypes.Platform];
            platformObj.SetCurrentID(m_npcDescriptionIndex);

            TriggerCloudLoad();

            TriggerPlatformLoad();


            DAOLobby lobby = GetDAO<DAOLobby>();
            // The casts to byte keep only the low 8 bits, for example 256 becomes 0.
            lobby.LobbyIndex = (byte)lobbyIndex;
            lobby.SpawnIndex = (byte)spawnIndex;
            lobby.TeamChoice = teamIndex;
            lobby.VehicleIndex = vehicleIndex;
            lobby.IsHost = false;
            lobby.VehicleLockedIndex = -1;

            // update the titleid to be the one being now configured on the client currently editing the tag
            DAOPlayerCustomisation playerCustomisationDAO = GetDAO<DAOPlayerCustomisation>();
            playerCustomisationDAO.SelectedTitleUnlockId = GameAssetSystem.GetAsset<AIProperties>().TitleUnlockID;

            // m_isLocal was set true above, so a new collector always replaces the previous one
            // here.
            if (m_isLocal)
                m_inputCollector = new InputCollector();

            m_padRumbleEffectPlayer = new Game.PadRumbleEffectPlayer();

            // A net-synced conversion counts as connected straight away. Otherwise the connection
            // flags are cleared, so LostConnection is false.
            if (netSyncConversion == true)
            {
                m_wasConnectedOnce = true;
                m_isConnected = true;
            }
            else
            {
                ResetConnectionInfo();
            }
        }

        public override string ToString()
        {
            return string.Format("Persona {0} (PlatformId:{1}, OldPlatformId:{2} NetId:{3})", m_localId, m_platformID, m_oldPlatformID, NetworkInstanceId );
        }

        /// <summary>
        /// Local deathmatch, elimination, and an unset mode in a local lobby use the lobby colour
        /// chosen for this player. Other modes use the friendly or enemy team colour.
        /// </summary>
        public UnityEngine.Color GetColorFromGameModeProperties()
        {
            // by default, use white to indicate no teams
            Color result = Color.white;

            LevelLoadingContext lloadingCtx = LevelLoadingContext.Instance();
            EGameMode gameMode = lloadingCtx.GameMode;
            if (gameMode == EGameMode.LocalDeathmatch || 
                gameMode == EGameMode.Elimination ||
                (gameMode == EGameMode.Invalid && lloadingCtx.LobbyType == ELobbyType.Local))
            {
                // in these mode we use thec color set on the lobby screen
                ColorArray colors = GameUiModule.Instance().UIProperties.LocalColors;
                DAOLobby lobby = GetDAO<DAOLobby>();
                // The lobby index is clamped to the colour table, for example index 7 with five
                // colours picks index 4.
                int index = GenericUtils.Clamp<int>(lobby.LobbyIndex, 0, colors.Length - 1);
                result = colors[index];
            }
            else
            {
                // in teams modes we check if the player is on the friendly or enemy team
                bool isFriendly = false;

                // Stays null when teams are off, there is no entrant system, or no entrant
                // references this persona.
                GDEntrantObject entrantObject = null;

                if (lloadingCtx.TeamsEnabled == true)
                {
                    // Try to get a GDEntrantObject for this persona based on contents of the entrant.
                    EntrantSystem entSystem = EntrantSystem.Instance();
                    if (entSystem != null)
                    {
                        int entrantCount = entSystem.GetEntrantCount();
                        for (int entrantIndex = 0; entrantIndex < entrantCount; entrantIndex++)
                        {
                            GDEntrantObject item = entSystem.GetEntrant(entrantIndex);
                            if (item != null && item.Persona == this)
                            {
                                entrantObject = item;
                                break;
                            }
                        }
                    }
                }

                // Without a tracked team, only the local lead persona counts as friendly.
                if (entrantObject != null && entrantObject.Team != null)
                {
                    // the entrant object is tracking the team for us
                    isFriendly = entrantObject.Team.IsFriendly();
                }
                else
                {
                    // just use the local player as friendly
                    isFriendly = (this == PersonaManager.Instance().LocalLeadPersona);
                }

                if (isFriendly)
                {
                    result = TeamManager.Instance().GetFriendlyTeamColor();
                }
                else
                {
                    result = TeamManager.Instance().GetEnemyTeamColor();
                }
            }
            return result;
        }

        /// <summary>
        /// A pause adds an inactive request and an unpause removes one, so rumble resumes only when
        /// no other request is still outstanding.
        /// </summary>
        private void OnGamePauseStateChanged(bool paused)
        {
            SetPadRumbleActive(!paused);
        }
    }
}
