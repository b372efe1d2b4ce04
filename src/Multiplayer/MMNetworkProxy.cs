/*
 * Builds, carries and applies the creation data of a networked player proxy, and sends UNET
 * messages to the host, one client or several clients. On the spawning side,
 * GetCreationMessageToSend fills a CreationParams message from a persona. ServerInitialise reads
 * that message into the proxy's own copy, and OnSerialize and OnDeserialize carry the copy to
 * clients. Once a client has applied the spawn payload, the proxy offers itself to the game lobby
 * unless a persona is already bound. The static Send helpers find their connections through the
 * persona manager's local lead persona or through the lobby members.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;

namespace Multiplayer
{
    public class MMNetworkProxy : NetworkBehaviour
    {
        /// <summary>
        /// Stays null until a persona takes this proxy; while it is null, OnNewNetworkProxy hands
        /// the proxy to the lobby.
        /// </summary>
        public Player.Persona BoundPersona;

        /// <summary>
        /// Each proxy keeps its own copy, filled by ServerInitialise on the server or by
        /// OnDeserialize on clients; every read-only property below reads from it.
        /// </summary>
        private CreationParams m_creationParams = new CreationParams();

        public MMNetworkProxy()
        {
        }

        private static CreationParams StaticCreationMessage = new CreationParams();
        /// <summary>
        /// Every call fills and returns the same static instance, so a call replaces the values
        /// from the previous one. With no persona to replace, the old id is set equal to the new
        /// id, so the two ids match for a fresh player.
        /// </summary>
        public static CreationParams GetCreationMessageToSend(Player.Persona persona, Int16 playerControllerId, Player.PlatformID idOfPersonaToReplace = null)
        {
            StaticCreationMessage.m_newPlatformId = persona.GetPlatformId();
            if (idOfPersonaToReplace != null)
            {
                StaticCreationMessage.m_oldPlatformId = idOfPersonaToReplace.ToString();
            }
            else
            {
                StaticCreationMessage.m_oldPlatformId = StaticCreationMessage.m_newPlatformId;
            }
            // The parent id is always the local lead persona's platform id, whichever persona is
            // being created.
            StaticCreationMessage.m_parentPlatformId = Player.PersonaManager.Instance().LocalLeadPersona.PlatformID.Value;
            StaticCreationMessage.m_npcDescriptionIndex = persona.NpcDescriptionIndex;
            StaticCreationMessage.m_playerControllerID = playerControllerId;

            return StaticCreationMessage;
        }

        public CreationParams PersonaCreationParams { get { return m_creationParams; } }

        public string NewPlatformID { get { return m_creationParams.m_newPlatformId; } }
        public string OldPlatformID { get { return m_creationParams.m_oldPlatformId; } }
        public string ParentPlatformID { get { return m_creationParams.m_parentPlatformId; } }
        public int NpcDescriptionIndex { get { return m_creationParams.m_npcDescriptionIndex; } }
        public Int16 PlayerControllerID { get { return m_creationParams.m_playerControllerID; } }

        void Awake()
        {
            GameObject.DontDestroyOnLoad(transform.gameObject);
        }


        public void ServerInitialise(Int16 playerControllerId, NetworkReader creationMessageReader)
        {
            // The fields are read in the order CreationParams.Deserialize expects, so the reader
            // must be positioned at the start of a message written by CreationParams.Serialize.
            m_creationParams.Deserialize(creationMessageReader);
        }

        public void Start()
        {

        }

        /// <summary>
        /// The full creation data is written on initial and later updates alike, and true is
        /// returned each time, so every sync carries all five fields.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            m_creationParams.Serialize(writer);

            base.OnSerialize(writer, initialState);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            // The read must consume exactly what OnSerialize wrote before the base call, so the
            // base data that follows lines up.
            m_creationParams.Deserialize(reader);

            base.OnDeserialize(reader, initialState);
        }

        public override void OnNetworkDestroy()
        {
            base.OnNetworkDestroy();
        }

        public override void OnStartServer()
        {
            
        }

        public override void OnStartClient()
        {

        }


        /// <summary>
        /// Runs on the receiving side after the spawn data has been applied, so m_creationParams
        /// already holds the sender's values when the lobby sees this proxy.
        /// </summary>
        public override void OnSpawnPayloadApplied()
        {
            OnNewNetworkProxy();
        }

        void OnNewNetworkProxy()
        {
            // Nothing happens without a lobby or when a persona is already bound, so a proxy is
            // handed to the lobby at most while it is unbound.
            Player.GameLobbyGroup lobby = Player.PersonaManager.Instance().GameLobby;
            if (lobby != null)
            {
                if (BoundPersona == null)
                {
                    lobby.OnNewNetworkProxy(this);
                }
            }
        }



        /// <summary>
        /// Goes through the local lead persona's proxy connection to the server; with no proxy or
        /// no connection, the message is dropped without notice.
        /// </summary>
        public static void SendToHost(Int16 messageType, MessageBase message)
        {
            Engine.GameManager gameManager = Engine.GameManager.Instance();
            Player.PersonaManager personaManager = gameManager.GetGameModule<Player.PersonaManager>();
            MMNetworkProxy proxy = personaManager.LocalLeadPersona.NetworkProxy;
            if (proxy != null)
            {
                if (proxy.connectionToServer != null)
                {
                    proxy.connectionToServer.Send(messageType, message);
                }
            }
        }

        /// <summary>
        /// Reaches only the one client connection held by the local lead persona's proxy, not every
        /// client.
        /// </summary>
        public static void SendToClient(Int16 messageType, MessageBase message)
        {
            Engine.GameManager gameManager = Engine.GameManager.Instance();
            Player.PersonaManager personaManager = gameManager.GetGameModule<Player.PersonaManager>();

            // if not server than we can not do this
            if (!NetworkServer.active )
                return;
            
            if (personaManager.LocalLeadPersona.NetworkProxy != null)
            {
                if (personaManager.LocalLeadPersona.NetworkProxy.connectionToClient != null)
                {
                    personaManager.LocalLeadPersona.NetworkProxy.connectionToClient.Send(messageType, message);
                }
            }

        }

        /// <summary>
        /// Visits lobby members by array index and sends once to each member whose proxy has a
        /// client connection; members without one are skipped.
        /// </summary>
        public static void SendToAll(Int16 messageType, MessageBase message)
        {
            // if not server than we can not do this
            if (!NetworkServer.active)
                return;

            Player.PersonaManager personaManager = Player.PersonaManager.Instance();
            Player.GameLobbyGroup lobby = personaManager.GameLobby;
            
            int numMembers = lobby.MemberCount;
            for (int i = 0; i < numMembers; ++i)
            {
                Player.Persona persona = lobby.GetMemberByArrayIndex(i);
                if (persona.NetworkProxy != null)
                {
                    if (persona.NetworkProxy.connectionToClient != null)
                    {
                        persona.NetworkProxy.connectionToClient.Send(messageType, message);
                    }
                }
            }
        }


        /// <summary>
        /// Works like SendToAll, but also skips any member whose proxy has authority.
        /// </summary>
        public static void SendToAllButHost(Int16 messageType, MessageBase message)
        {
            // if not server than we can not do this
            if (!NetworkServer.active)
                return;

            Player.PersonaManager personaManager = Player.PersonaManager.Instance();
            Player.GameLobbyGroup lobby = personaManager.GameLobby;

            int numMembers = lobby.MemberCount;
            for (int i = 0; i < numMembers; ++i)
            {
                Player.Persona persona = lobby.GetMemberByArrayIndex(i);
                if (persona.NetworkProxy != null)
                {
                    if (persona.NetworkProxy.connectionToClient != null)
                    {
                        // if has control - is host
                        if (!persona.NetworkProxy.hasAuthority)
                        {
                            persona.NetworkProxy.connectionToClient.Send(messageType, message);
                        }
                    }
                }
            }
        }

        #region UNET version'ing
        private void UNetVersion()
        {
        }
        #endregion

        /// <summary>
        /// Serialize and Deserialize handle the fields in the same order: three strings, an Int32,
        /// then an Int16. Changing one of the two methods without the other shifts every later
        /// read.
        /// </summary>
        public class CreationParams : MessageBase
        {
            public string m_newPlatformId;
            public string m_oldPlatformId;
            public string m_parentPlatformId;
            public int m_npcDescriptionIndex;
            public Int16 m_playerControllerID;

            public CreationParams()
            {

            }

            override public void Deserialize(NetworkReader reader)
            {
                m_newPlatformId = reader.ReadString();
                m_oldPlatformId = reader.ReadString();
                m_parentPlatformId = reader.ReadString();
                m_npcDescriptionIndex = reader.ReadInt32();
                m_playerControllerID = reader.ReadInt16();
            }

            override public void Serialize(NetworkWriter writer)
            {
                writer.Write(m_newPlatformId);
                writer.Write(m_oldPlatformId);
                writer.Write(m_parentPlatformId);
                writer.Write(m_npcDescriptionIndex);
                writer.Write(m_playerControllerID);
            }
        }

    }
}
