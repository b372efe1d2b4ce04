using Multiplayer;
using Player;
using UnityEngine;
using UnityEngine.Networking;

namespace Gameplay
{
    /// <summary>
    /// The game module that runs the level's flow: it makes the flow of the game mode the match
    /// setup holds, updates it each frame once started, and carries its state changes and overtime
    /// from the host to the clients (a client takes them from its connection to the host).
    /// </summary>
    public class LevelFlowSystem : MonoBehaviour
    {
        /// <summary>
        /// The network message ids of the level flow, after the game's own message types.
        /// </summary>
        public const short c_stateChangeMessage = 100;
        public const short c_overtimeActivateMessage = 101;

        private static LevelFlowSystem s_instance = null;

        private LevelFlow m_levelFlow;
        private bool m_started;
        private readonly NetworkUtils.Writer m_messageWriter = new NetworkUtils.Writer();
        private NetworkConnection m_hostConnection;
        private byte[] m_pendingStateChange;

        public static LevelFlowSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The flow of the level being played; null outside a level.
        /// </summary>
        public LevelFlow LevelFlow { get { return m_levelFlow; } }

        /// <summary>
        /// True offline, or when this machine hosts the network game.
        /// </summary>
        public bool IsHost { get { return LevelLoadingContext.IsHost; } }

        public bool IsNetworkActive { get { return LevelLoadingContext.IsNetworkActive; } }

        /// <summary>
        /// Makes and initialises the flow of the mode the match setup holds (replacing any flow):
        /// elimination has its flow of rounds, the other modes the default flow.
        /// </summary>
        public LevelFlow CreateLevelFlow()
        {
            DestroyLevelFlow();
            if (LevelLoadingContext.Instance().GameMode == EGameMode.Elimination)
            {
                m_levelFlow = new LevelFlowElimination(this);
            }
            else
            {
                m_levelFlow = new LevelFlowDefault(this);
            }
            m_levelFlow.Initialise();
            return m_levelFlow;
        }

        /// <summary>
        /// Starts the flow on its first state; from then on it is updated each frame.
        /// </summary>
        public void StartLevelFlow()
        {
            if (m_levelFlow != null)
            {
                m_levelFlow.Start();
                m_started = true;
                if (m_pendingStateChange != null)
                {
                    ApplyStateChange(m_pendingStateChange);
                    m_pendingStateChange = null;
                }
            }
        }

        /// <summary>
        /// Ends the flow; a started flow first leaves its state (the vehicle selection closes its
        /// overlay).
        /// </summary>
        public void DestroyLevelFlow()
        {
            if (m_levelFlow != null)
            {
                LevelFlowState state = m_started ? m_levelFlow.GetState(m_levelFlow.CurrentState) : null;
                if (state != null)
                {
                    state.OnLeave();
                }
                m_levelFlow.OnDestroy();
                m_levelFlow = null;
                m_pendingStateChange = null;
            }
            m_started = false;
        }

        public double GetCurrentStateTime()
        {
            return m_levelFlow.CurrentStateTime;
        }

        /// <summary>
        /// The cleared message writer, holding the new state; the state's data follows it.
        /// </summary>
        public NetworkUtils.Writer StartLevelFlowStateChangeMessage(ELevelFlowState newState)
        {
            m_messageWriter.Clear();
            m_messageWriter.Write((int)newState);
            return m_messageWriter;
        }

        public void SendLevelFlowStateChange(NetworkUtils.Writer writer)
        {
            MMNetworkProxy.SendToAllButHost(c_stateChangeMessage, new LevelFlowMessage(writer.ToArray()));
        }

        public void SendLevelFlowOvertimeActivate()
        {
            MMNetworkProxy.SendToAllButHost(c_overtimeActivateMessage, new LevelFlowMessage());
        }

        void Awake()
        {
            s_instance = this;
        }

        void Update()
        {
            if (IsNetworkActive && !IsHost)
            {
                ListenToHost();
            }
            if (m_started)
            {
                m_levelFlow.Update();
            }
        }

        /// <summary>
        /// A client listens for the flow's messages on its lead player's connection to the host.
        /// </summary>
        private void ListenToHost()
        {
            Persona lead = PersonaManager.Instance().LocalLeadPersona;
            NetworkConnection connection = lead != null && lead.NetworkProxy != null ? lead.NetworkProxy.connectionToServer : null;
            if (connection != null && connection != m_hostConnection)
            {
                ListenTo(connection);
            }
        }

        /// <summary>
        /// Takes the flow's messages from the host on that connection (a client does from the
        /// start of its network game, so that none sent on its arrival is missed).
        /// </summary>
        public void ListenTo(NetworkConnection connection)
        {
            connection.RegisterHandler(c_stateChangeMessage, OnStateChangeMessage);
            connection.RegisterHandler(c_overtimeActivateMessage, OnOvertimeActivateMessage);
            m_hostConnection = connection;
        }

        /// <summary>
        /// A state change from the host; one that comes before the flow has started (a client
        /// joining late is told the host's state) is applied once it starts.
        /// </summary>
        private void OnStateChangeMessage(NetworkMessage message)
        {
            byte[] data = message.ReadMessage<LevelFlowMessage>().Data;
            if (m_started)
            {
                ApplyStateChange(data);
            }
            else
            {
                m_pendingStateChange = data;
            }
        }

        private void ApplyStateChange(byte[] data)
        {
            NetworkUtils.Reader reader = new NetworkUtils.Reader(data);
            ELevelFlowState newState = (ELevelFlowState)reader.ReadInt32();
            m_levelFlow.OnReceiveLevelFlowStateChange(newState, reader);
        }

        private void OnOvertimeActivateMessage(NetworkMessage message)
        {
            if (m_levelFlow != null)
            {
                m_levelFlow.OnNotifyActivateOvertime();
            }
        }

        /// <summary>
        /// At the end of the program the flow ends without leaving its state.
        /// </summary>
        void OnDestroy()
        {
            m_started = false;
            DestroyLevelFlow();
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
