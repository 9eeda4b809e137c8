/*
 * Wraps an IAuthenticationService that exposes Begin/End asynchronous method pairs in awaitable
 * methods for authenticate, refresh and logout. Each method passes the request as the only
 * argument to Task.Factory.FromAsync, which calls the Begin method and completes the task with the
 * value returned by the matching End method. Callers can then await a typed result instead of
 * handling IAsyncResult callbacks, and any exception thrown by an End method comes out when the
 * task is awaited.
 */
using GesDocumentXamarin.AuthenticationServiceReference;
using GesDocumentXamarin.Helpers;
using GesDocumentXamarin.Interfaces;
using System;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace GesDocumentXamarin.Services
{
    public class WcfServiceWrapper : IWcfServiceWrapper
    {
        public static string pinnedPK = @"3082018A028201810096365FD87233EFE48F50F40240E6D961CAF12D31D875FD59B4C45EED87AA44F4B0CA0CF5EAA27D7005AD58D4DCB8809CFBEA7C0DCB7BCCD1B10A9AA612DAA27CEECDBEE07974455EC579FD445147D761E6F8DB4F4508172058F1E8C48970D5AE54EDD7184E7B2F598795C4188FE838867CBDD1A161D920990831159008DA10C31F60F2AE0A31EEB85F9BCC715BFFD815F0FF7E7A470710D1769D1D5E7C65922B09DF1B945AC2591A403A51B594E633AE1322CBFFAFB73214EE274A3B358CB75761DCF9AB76B82F436869B65F6DDC556FE0941077C1D1BA6E95942D1F546FDFC7BF94874FECE4D3225661E8E60BE8D8713FC4A8D3FB21B7FE09F66A881B1445734FE90BCB2E8DAFB07085276B41C1A5729F5D32A9CE08ACFB39970CBD3A01225FE44E00DBF9BE1E9E9BF38B1F3C0C10EFAEAB23AE66879D12D038BD1373E7D9671A25CF8F20BB01998A60B668164D1F5E57DA2D7CA45405FCC750771581AAEE6FF5E5B84A51953B59B9D539C5B14DC71FC380CAD72D400F688EB47D9EB003E3D30203010001";
        private IAuthenticationService _wcfService;

        public WcfServiceWrapper(IAuthenticationService wcfService)
        {
            // Rejecting null here means every later call can use _wcfService without a null check.
            _wcfService = wcfService ?? throw new ArgumentNullException(nameof(wcfService));
        }

        public async Task<AuthenticationResult> AuthenticateAsync(AuthenticationRequest authReq)
        {
            // FromAsync calls BeginAuthenticate with authReq plus its own callback, then calls
            // EndAuthenticate when that callback fires. The trailing null is the async state
            // object, which this code does not need.
            return await Task.Factory.FromAsync(
                _wcfService.BeginAuthenticate,
                _wcfService.EndAuthenticate,
                authReq,
                null);
        }

        public async Task<RefreshmentResult> RefreshAsync(RefreshmentRequest refreshReq)
        {
            // Same Begin/End conversion, with the refresh operation and its request and result
            // types.
            return await Task.Factory.FromAsync(
                _wcfService.BeginRefresh,
                _wcfService.EndRefresh,
                refreshReq,
                null);
        }

        public async Task<LogoutResult> LogoutAsync(LogoutRequest logoutReq)
        {
            // Same conversion again, for the logout call.
            return await Task.Factory.FromAsync(
                _wcfService.BeginLogout,
                _wcfService.EndLogout,
                logoutReq,
                null);
        }
    }
}
