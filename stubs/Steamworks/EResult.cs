// Stand-in for the Steam client API: EResult (the results the stand-in gives; own numbering after OK).
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail,
        k_EResultNoConnection,
        k_EResultAccessDenied,
        k_EResultTimeout,
        k_EResultLimitExceeded,
    }
}
