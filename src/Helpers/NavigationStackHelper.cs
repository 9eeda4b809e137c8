/*
 * Switches the app's root page between login, main and error screens, updating stored credentials
 * along the way. Clearing settings comes before the login page is shown. Saving decrypts both
 * tokens, stores them and then opens the main page on a session-refresh URL. Each method assigns
 * Application.Current.MainPage directly, so the new page replaces the previous root.
 */
using GesDocumentXamarin.Cryptography;
using GesDocumentXamarin.Models;
using GesDocumentXamarin.Views;
using System.Net;
using Xamarin.Forms;

namespace GesDocumentXamarin.Helpers
{
    public static class NavigationStackHelper
    {
        public static void ClearSettingsAndGoToLogin(bool showError, string errorMessage)
        {
            SettingsHelper.ClearSettings();
            Application.Current.MainPage = new Login(showError, errorMessage);
        }

        public static void SaveSettingsAndGoToMainPage(string authToken, string refreshToken)
        {
            // The refreshSessionUrl resource is a format string: {0} receives the decrypted auth
            // token, URL-encoded so reserved characters such as + or & do not break the query, and
            // {1} receives homeUrl.
            var url = string.Format(Application.Current.Resources["refreshSessionUrl"].ToString(),
                                                WebUtility.UrlEncode(CryptographyHelper.Decrypt(authToken, Application.Current.Resources["cryptoKey"].ToString())),
                                                Application.Current.Resources["homeUrl"].ToString());

            // The auth token is stored still encrypted while the refresh token is stored
            // decrypted. An empty value leaves the stored token unchanged.
            SettingsHelper.SetTokens(new CredentialsModel()
            {
                authToken = authToken,
                refreshToken = CryptographyHelper.Decrypt(refreshToken, Application.Current.Resources["cryptoKey"].ToString())
            });

            Application.Current.MainPage = new MainPage(url);
        }

        public static void ShowConnectionError(string message)
        {
            // The first argument separates connection errors (true) from other errors (false).
            Application.Current.MainPage = new Error(true, message);
        }

        public static void ShowError(string message)
        {
            Application.Current.MainPage = new Error(false, message);
        }
    }
}
