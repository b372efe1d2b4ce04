using Engine;
using Engine.UI;
using Player;

namespace UI
{
    /// <summary>
    /// The overlay that spins while the online server works for the lead player: registered for the
    /// lead as start is pressed, it stays until the server is no longer busy or that player is no
    /// longer the lead.
    /// </summary>
    public class OP_Spinner : OverlayPage
    {
        public static readonly int c_pageId = HashUtils.HashString("OP_Spinner");

        private Persona m_persona;

        public override int GetPageId()
        {
            return c_pageId;
        }

        /// <summary>
        /// The spinner waits for the server's work for the lead player: it opens now.
        /// </summary>
        public void RegisterPersonaCallback()
        {
            m_persona = PersonaManager.Instance().LocalLeadPersona;
            OverlaySystem.Instance().Open(c_pageId);
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);
            if (!UiServer.Instance().IsBusy() || PersonaManager.Instance().LocalLeadPersona != m_persona)
            {
                OverlaySystem.Instance().Close(c_pageId);
            }
        }
    }
}
