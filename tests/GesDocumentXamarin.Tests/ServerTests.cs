/*
 * Drives the phone against AuthServer, which the class fixture starts once for all these tests.
 * Refresh tokens that the server issues or ends therefore carry over from test to test, while each
 * test still gets an empty data folder. The tests read and overwrite the stored tokens through
 * SettingsHelper in the test process, both to see what the phone saved and to replay or spoil a
 * session.
 */
using System.Net;
using GesDocumentXamarin.Cryptography;
using GesDocumentXamarin.Helpers;
using GesDocumentXamarin.Models;
using Xunit;

namespace GesDocumentXamarin.Tests
{
    /// <summary>
    /// The app as the phone drives it, with the server running.
    /// </summary>
    public class ServerTests : FreshPhone, IClassFixture<Server>
    {
        /// <summary>
        /// Start of the screen line for the web view once the portal opens through a session
        /// refresh URL that carries the auth token.
        /// </summary>
        const string Portal = "  webView: http://localhost:5080/Authentication/RefreshSession?token=";

        [Fact]
        public void SignInOpensThePortalWithTheDecryptedAuthTokenAndStoresTheTokens()
        {
            using var phone = new Phone();

            var screen = phone.SignIn("ACME", "ana", "ana-pass");
            // The stored auth token is the server's ciphertext; decrypting it with the shared key
            // gives the token that the portal URL carries, URL-encoded.
            var authToken = CryptographyHelper.Decrypt(SettingsHelper.AuthorizationToken, RulesTests.CryptoKey);
            Assert.StartsWith("[MainPage]", screen);
            Assert.Contains(Portal + WebUtility.UrlEncode(authToken) + "&returnUrl=http://localhost:5080/Home\n", screen);
            Assert.DoesNotContain("loadingIndicator", screen);
            // The refresh token, by contrast, is stored decrypted: the server makes each token
            // from 16 random bytes written as 32 uppercase hex characters.
            Assert.Matches("^[0-9A-F]{32}$", SettingsHelper.RefreshSessionToken);
        }

        [Fact]
        public void SignInShowsTheFailureLockedAndBannedMessages()
        {
            using var phone = new Phone();

            // A failed sign-in leaves the login form up, so one phone tries all three users. The
            // server answers Failure for a wrong password and otherwise passes on a non-active
            // user's own status.
            Assert.Contains("  lblMessage: Unauthorized access", phone.SignIn("ACME", "ana", "wrong"));
            Assert.Contains("  lblMessage: The user is locked.", phone.SignIn("ACME", "luis", "luis-pass"));
            Assert.Contains("  lblMessage: The user's access has been revoked.", phone.SignIn("ACME", "marta", "marta-pass"));
        }

        [Fact]
        public void StartWithStoredTokensResumesTheSession()
        {
            using (var phone = new Phone())
                phone.SignIn("ACME", "ana", "ana-pass");
            var refreshToken = SettingsHelper.RefreshSessionToken;

            using var resumed = new Phone();

            Assert.StartsWith("[MainPage]", resumed.Screen);
            Assert.Contains(Portal, resumed.Screen);
            // Resuming spends the stored refresh token; the server removes that token and issues a
            // new one.
            Assert.NotEqual(refreshToken, SettingsHelper.RefreshSessionToken);
        }

        [Fact]
        public void MobileLogoutEndsTheSessionSoThatItCanNotBeResumed()
        {
            // Kept out of a using block because the phone must exit before the stored tokens are
            // checked and replaced.
            var phone = new Phone();
            phone.SignIn("ACME", "ana", "ana-pass");
            var tokens = new CredentialsModel { authToken = SettingsHelper.AuthorizationToken, refreshToken = SettingsHelper.RefreshSessionToken };

            Assert.StartsWith("[Login]", phone.Do("go http://localhost:5080/Account/mobilelogout"));
            phone.Dispose();
            Assert.Equal("", SettingsHelper.RefreshSessionToken);

            // The refused refresh of the ended session clears the stored data again.
            SettingsHelper.SetTokens(tokens);
            using var resumed = new Phone();
            // A refused refresh at start leads to the connection error page, whereas a refused
            // refresh from a portal link leads to sign-in.
            Assert.StartsWith("[Error]", resumed.Screen);
            Assert.Contains("  imgConnError", resumed.Screen);
            Assert.Equal("", SettingsHelper.AuthorizationToken);
        }

        [Fact]
        public void OtherLogoutAndPortalSignInLinksRefreshTheSession()
        {
            using var phone = new Phone();
            var first = phone.SignIn("ACME", "ana", "ana-pass");

            var refreshed = phone.Do("go http://localhost:5080/Account/logout");
            Assert.Contains(Portal, refreshed);
            // Each refresh issues a new auth token, so the portal URL and therefore the screen
            // change.
            Assert.NotEqual(first, refreshed);
            var again = phone.Do("go http://localhost:5080/Authentication/Login?returnUrl=x");
            Assert.Contains(Portal, again);
            Assert.NotEqual(refreshed, again);

            // A refresh token that the server no longer knows: the refused refresh returns to sign-in.
            SettingsHelper.SetTokens(new CredentialsModel { refreshToken = "ended" });
            Assert.StartsWith("[Login]", phone.Do("go http://localhost:5080/Account/logout"));
            Assert.Equal("", SettingsHelper.RefreshSessionToken);
        }

        [Fact]
        public void ErrorLinkOpensTheErrorPageWhoseBackLeadsHome()
        {
            using var phone = new Phone();
            phone.SignIn("ACME", "ana", "ana-pass");

            // A Home link that carries error=1 opens the error page showing imgError rather than
            // the connection image.
            var screen = phone.Do("go http://localhost:5080/Home?error=1");
            Assert.StartsWith("[Error]", screen);
            Assert.Contains("  imgError", screen);
            Assert.Contains("  webView: http://localhost:5080/Home\n", phone.Do("tap imgBack"));
        }

        [Fact]
        public void LinkOutsideThePortalShowsTheTopBackBarWhichLoadsHome()
        {
            using var phone = new Phone();
            phone.SignIn("ACME", "ana", "ana-pass");

            // The phone fetches nothing: it sets the source and reports success, and the bar's
            // line is printed just above the web view's line.
            Assert.Contains("  imgBackTop\n  webView: http://example.org/page\n", phone.Do("go http://example.org/page"));
            var screen = phone.Do("tap imgBackTop");
            Assert.Contains("  webView: http://localhost:5080/Home\n", screen);
            Assert.DoesNotContain("imgBackTop", screen);
        }

        [Fact]
        public void PasswordRecoveryShowsTheServersMessage()
        {
            using var phone = new Phone();
            phone.Do("tap lblPasswordRecover");
            phone.Do("type companyEntry ACME");
            phone.Do("type usernameEntry ana");

            phone.Do("type emailEntry other@acme.test");
            Assert.Contains("  errorMessageLabel: No user of that company has that e-mail.", phone.Do("tap btnLogin"));
            // An e-mail with a character that a query string reserves reaches the server as typed.
            phone.Do("type usernameEntry marta");
            phone.Do("type emailEntry marta+acme@acme.test");
            var screen = phone.Do("tap btnLogin");
            Assert.Contains("  passwordRestoredLayout\n  successMessageLabel: The steps to restore your password have been sent to marta+acme@acme.test.", screen);
            // Hidden layouts and their children are left out of the printed screen, so this
            // absence shows the form was hidden.
            Assert.DoesNotContain("restoreDataStackLayout", screen);
        }
    }
}
