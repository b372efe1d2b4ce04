using Engine.UI;
using Player;

namespace Gameplay
{
    /// <summary>
    /// The players of the lobby choose their vehicles on the vehicle selection overlay, opened as
    /// the state is entered; the host starts the intro once the overlay is complete (at once when
    /// the lobby has nobody to choose). The overlay is closed, and the screen faded back in, on
    /// leaving.
    /// </summary>
    public class LevelFlowStateCommonVehicleSelection : LevelFlowState
    {
        private bool m_overlayOpened;

        public LevelFlowStateCommonVehicleSelection(LevelFlow levelFlow) : base(levelFlow)
        {
        }

        /// <summary>
        /// True once every member of the game lobby has a vehicle, the players' locked in (in a
        /// local match where all drive the same car, the lead's).
        /// </summary>
        public bool IsReady()
        {
            LevelLoadingContext context = LevelLoadingContext.Instance();
            bool leadChoosesForAll = context.LobbyType == ELobbyType.Local && context.CarSelection == ECarSelection.Same;
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                Persona member = lobby.GetMemberByArrayIndex(i);
                DAOLobby daoLobby = member.GetDAO<DAOLobby>();
                bool chooses = !member.IsNPC && (!leadChoosesForAll || member.IsLocalLead);
                if (daoLobby.VehicleIndex < 0 || (chooses && daoLobby.VehicleLockedIndex == -1))
                {
                    return false;
                }
            }
            return true;
        }

        public override void OnEnter(NetworkUtils.Reader activationParameters)
        {
            m_overlayOpened = PersonaManager.Instance().GameLobby.MemberCount > 0;
            if (m_overlayOpened)
            {
                OverlaySystem.Instance().Open(UI.OP_CarSelect.c_pageId);
            }
        }

        public override void OnUpdate()
        {
            if (!IsHost)
            {
                return;
            }
            UI.OP_CarSelect page = OverlaySystem.Instance().GetPageById(UI.OP_CarSelect.c_pageId) as UI.OP_CarSelect;
            if (!m_overlayOpened || page.IsComplete())
            {
                m_levelFlow.RequestStateChange(ELevelFlowState.Intro);
            }
        }

        public override void OnLeave()
        {
            if (m_overlayOpened)
            {
                OverlaySystem.Instance().Close(UI.OP_CarSelect.c_pageId);
                EngineUiModule.Instance().TriggerUIFadeOff();
                m_overlayOpened = false;
            }
        }
    }
}
