/*
 * Carries a game lobby ID as one 64-bit value. On receipt, the UI is told to auto-quit only when
 * that ID matches the local game lobby, and the reason depends on whether the sender leads the
 * frontend lobby.
 */
using UnityEngine.Networking;
using Player;
using UI;

namespace Multiplayer.ControlSignals {
    public class QuitGameSignal : BaseControlSignal {
        public ulong m_gameLobbyId;

        public QuitGameSignal() {
            m_gameLobbyId = 0uL;
        }

        public QuitGameSignal(ulong gameLobbyID) {
            m_gameLobbyId = gameLobbyID;
        }

        public override void Serialise(NetworkWriter writer) {
            writer.Write(m_gameLobbyId);
        }

        /// <summary>
        /// Reads back the single unsigned 64-bit value written by Serialise.
        /// </summary>
        public override void Deserialise(NetworkReader reader) {
            m_gameLobbyId = reader.ReadUInt64();
        }

        public override void OnReceived(NetworkConnection networkConnection, IMultiplayerGroupInfo groupOwner) {
            // A null connection skips all handling, so no quit is triggered.
            if (networkConnection != null) {
                PersonaManager instance = PersonaManager.Instance();
                UiServer.AutoQuitReason reason = UiServer.AutoQuitReason.eGameHostHasQuit;
                PlatformID platformID = (networkConnection as CommonNetworkConnection).GetPlatformIDForConnection(groupOwner);
                if (instance.FrontendLobby.IsLobbyLeader(platformID)) {
                    reason = UiServer.AutoQuitReason.eFEGroupLeadHasQuit;
                }
                // A signal naming any other lobby is ignored.
                if (m_gameLobbyId == instance.GameLobby.LobbyID) {
                    UiServer.Instance().TriggerNetworkAutoQuitGame(reason);
                }
            }
        }
    }
}
