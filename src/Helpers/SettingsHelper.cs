/*
 * Keeps the user name, password and two session tokens under fixed keys. ClearSettings blanks all
 * four values. SetTokens overwrites each token only when the new value is non-empty, so a model
 * carrying one token leaves the other as stored.
 */
using GesDocumentXamarin.Models;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace GesDocumentXamarin.Helpers
{
    /// <summary>
    /// Values live in SecureStorage, not in AppSettings. Getters block on the async read and map a
    /// missing key to an empty string; setters block on the async write.
    /// </summary>
    public static class SettingsHelper
    {
        #region Setting Constants

        /// <summary>
        /// These strings are the storage keys. Renaming one orphans any value already saved under
        /// the old key.
        /// </summary>
        private const string UserNameKey = "username_key";
        private static readonly string UserNameDefault = string.Empty;

        private const string PasswordKey = "password_key";
        private static readonly string PasswordDefault = string.Empty;

        private const string AuthorizationTokenKey = "authorizationtoken_key";
        private static readonly string AuthorizationTokenDefault = string.Empty;

        private const string RefreshSessionTokenKey = "refreshsessiontoken_key";
        private static readonly string RefreshSessionTokenDefault = string.Empty;

        #endregion

        private static ISettings AppSettings
        {
            get
            {
                return Plugin.Settings.CrossSettings.Current;
            }
        }

        public static string UserName
        {
            get
            {
                // Result blocks the calling thread, and a failed read surfaces as an
                // AggregateException wrapping the storage error.
                return SecureStorage.GetAsync(UserNameKey).Result ?? UserNameDefault;
            }
            set
            {
                // Blocks until the write is done, so a read that follows finds the value.
                SecureStorage.SetAsync(UserNameKey, value).Wait();
            }
        }

        public static string Password
        {
            get
            {
                // Blocks like UserName, and a missing value reads as an empty string.
                return SecureStorage.GetAsync(PasswordKey).Result ?? PasswordDefault;
            }
            set
            {
                // Blocks until the write completes, the same as the UserName setter.
                SecureStorage.SetAsync(PasswordKey, value).Wait();
            }
        }

        public static string RefreshSessionToken
        {
            get
            {
                // A token that was never set reads as an empty string, the same as one set to
                // empty.
                return SecureStorage.GetAsync(RefreshSessionTokenKey).Result ?? RefreshSessionTokenDefault;
            }
            set
            {
                SecureStorage.SetAsync(RefreshSessionTokenKey, value).Wait();
            }
        }

        public static string AuthorizationToken
        {
            get
            {
                // Blocks the calling thread until storage returns; a missing key reads as an empty
                // string.
                return SecureStorage.GetAsync(AuthorizationTokenKey).Result ?? AuthorizationTokenDefault;
            }
            set
            {
                SecureStorage.SetAsync(AuthorizationTokenKey, value).Wait();
            }
        }

        public static void ClearSettings()
        {
            // Values are overwritten with empty strings rather than removed. The getters return ""
            // either way.
            AuthorizationToken = string.Empty;
            RefreshSessionToken = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
        }

        public static void SetTokens(CredentialsModel cred)
        {
            // Example: with authToken "abc" and refreshToken null, the authorization token becomes
            // "abc". The refresh token is read and written back unchanged, which still costs one
            // storage read and one write.
            AuthorizationToken = !string.IsNullOrEmpty(cred.authToken) ? cred.authToken : AuthorizationToken;
            RefreshSessionToken = !string.IsNullOrEmpty(cred.refreshToken) ? cred.refreshToken : RefreshSessionToken;
        }
    }
}
