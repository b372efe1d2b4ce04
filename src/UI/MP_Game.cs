using Engine;
using Engine.UI;
using Gameplay;
using Player;

namespace UI
{
    /// <summary>
    /// The page open while a level plays. A local player's pause press (unless an overlay such as
    /// vehicle selection holds the focus) pauses the game, makes that player the current player and
    /// opens the control settings; their Back returns to play.
    /// </summary>
    public class MP_Game : MenuPage
    {
        public static readonly int c_pageId = HashUtils.HashString("MP_Game");

        public override int GetPageId()
        {
            return c_pageId;
        }

        public override void GameHandleInput(Persona persona)
        {
            if (OverlaySystem.Instance().HasFocusedPage())
            {
                return;
            }
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                Persona member = lobby.GetMemberByArrayIndex(i);
                if (member.IsLocal && !member.IsNPC && UiInput.WasPressed(member, UiInput.EInputType.Pause))
                {
                    EngineUiModule.Instance().CurrentPlayer = member;
                    MenuSystem.Instance().Forward(MP_Settings_Controls.c_pageId);
                    GameStateLevel.Instance().SetGamePaused(MenuSystem.Instance().ActivePage.IsPauseable());
                    return;
                }
            }
        }
    }
}
