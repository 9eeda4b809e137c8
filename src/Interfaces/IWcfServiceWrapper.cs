/*
 * Async contract for the authentication service: sign in, refresh a session and log out, each
 * taking its own request and returning its own result type.
 */
using GesDocumentXamarin.AuthenticationServiceReference;
using System.Threading.Tasks;

namespace GesDocumentXamarin.Interfaces
{
    public interface IWcfServiceWrapper
    {
        Task<AuthenticationResult> AuthenticateAsync(AuthenticationRequest authReq);

        Task<RefreshmentResult> RefreshAsync(RefreshmentRequest refreshReq);

        Task<LogoutResult> LogoutAsync(LogoutRequest logoutReq);
    }
}
