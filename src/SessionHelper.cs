/*
 * Wraps the calls to the authentication service and the password-recovery endpoint that the login
 * and main pages use. Sign-in, session refresh and logout each build a request stamped with the
 * "origin" application resource and send it through a fresh WcfServiceWrapper. They turn any
 * exception into a failed result, so callers branch on the result and never catch. Password reset
 * instead issues an HTTP GET and returns the parsed JSON reply.
 */
using System;
using System.Collections.Generic;
using GesDocumentXamarin.AuthenticationServiceReference;
using GesDocumentXamarin.Services;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace GesDocumentXamarin
{
    public static class SessionHelper
    {
        /// <summary>
        /// The company code travels in ExtraData under the "company" key rather than as its own
        /// field.
        /// </summary>
        public static async Task<AuthenticationResult> RequestAuthorizationAsync(string user, string pass, string company)
        {
            try
            {
				var service = new WcfServiceWrapper(new AuthenticationServiceClient());
				var authenticationRequest = new AuthenticationRequest
				{
					Origin = Application.Current.Resources["origin"].ToString(),
					Credential = new AuthenticationCredential()
                    {
                        Login = user,
                        Password = pass,
                        ExtraData = new Dictionary<string, string>
                        {
                            {"company", company}
                        }
                    }
                };
                return await service.AuthenticateAsync(authenticationRequest);
            }
            catch
            {
                // Any exception, whether from the network, the service or a missing "origin"
                // resource, is reported as Failure with empty tokens, so the login page shows its
                // unauthorized message.
                return new AuthenticationResult { Status = AuthenticationStatus.Failure, AuthToken = string.Empty, RefreshToken = string.Empty };
            }
        }
        public static async Task<RefreshmentResult> RefreshSessionUserAsync(string refreshToken)
        {
            try
            {
				var service = new WcfServiceWrapper(new AuthenticationServiceClient());
				var refreshRequest = new RefreshmentRequest
				{
					Origin = Application.Current.Resources["origin"].ToString(),
					Token = refreshToken
				};
				return await service.RefreshAsync(refreshRequest);
            }
            catch
            {
                // A failed refresh yields HasSucceeded false and empty tokens, and the callers
                // then clear the stored settings.
                return new RefreshmentResult { HasSucceeded = false, AuthToken = string.Empty, RefreshToken = string.Empty };
            }
        }
        public static async Task<JObject> ResetPassword(string companyCode,string username,string email)
        {
            using (var client = new HttpClient())
            {
                string url = Application.Current.Resources["passwordRecoverUrl"].ToString();
                // The resource URL must hold placeholders {0} company code, {1} user name and {2}
                // email; the values are escaped for the query string.
                string totalUrl = String.Format(url, Uri.EscapeDataString(companyCode), Uri.EscapeDataString(username), Uri.EscapeDataString(email));

                // This method has no try/catch, so network errors and a body that is not a JSON
                // object reach the caller as exceptions; the body is parsed whatever the HTTP
                // status.
                var response = await client.GetAsync(totalUrl);

                var result = await response.Content.ReadAsStringAsync();

                return JObject.Parse(result);
            }
        }
        public static async Task<LogoutResult> LogoutSessionUserAsync(string refreshToken)
        {
            try
            {
				var service = new WcfServiceWrapper(new AuthenticationServiceClient());
				var logoutRequest = new LogoutRequest
				{
					Origin = Application.Current.Resources["origin"].ToString(),
					Token = refreshToken
				};
				return await service.LogoutAsync(logoutRequest);
            }
            catch
            {
                return new LogoutResult { HasSucceeded = false };
            }
        }



    }
}
