// Stand-in for the Steam client API: EncryptedAppTicketResponse_t, the result of RequestEncryptedAppTicket.
namespace Steamworks
{
    public struct EncryptedAppTicketResponse_t
    {
        public EResult m_eResult;
    }
}
