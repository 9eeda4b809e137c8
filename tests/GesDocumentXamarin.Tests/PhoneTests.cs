/*
 * Drives the phone process with no server listening, checking the start screen, a rooted phone,
 * incomplete forms, an unreachable server and a Spanish locale. FreshPhone gives each test an
 * empty data folder, so every phone here starts on its first launch.
 */
using GesDocumentXamarin.Helpers;
using GesDocumentXamarin.Models;
using Xunit;

namespace GesDocumentXamarin.Tests
{
    /// <summary>
    /// The app as the phone drives it, with no server running.
    /// </summary>
    public class PhoneTests : FreshPhone
    {
        [Fact]
        public void StartOnAFreshPhoneShowsTheSignInFormAndDropsStoredTokens()
        {
            // Written in the test process into the data folder that the phone inherits; on this
            // first launch, start empties both tokens.
            SettingsHelper.SetTokens(new CredentialsModel { authToken = "auth", refreshToken = "refresh" });

            using var phone = new Phone();

            Assert.StartsWith("[Login]", phone.Screen);
            Assert.Contains("  btnLogin: Sign in", phone.Screen);
            Assert.Equal("", SettingsHelper.AuthorizationToken);
            Assert.Equal("", SettingsHelper.RefreshSessionToken);
        }

        [Fact]
        public void StartOnARootedPhoneClosesTheApp()
        {
            using var phone = new Phone(rooted: "1");

            // The app closes during Start, before any page is printed, so the screen holds only
            // this message and the read ends when the process exits.
            Assert.Equal("The app was closed.\n", phone.Screen);
        }

        [Fact]
        public void SignInWithAnEmptyFieldShowsTheFillFieldsMessage()
        {
            using var phone = new Phone();
            phone.Do("type companyEntry ACME");
            phone.Do("type usernameEntry ana");

            // Only the password is left empty, which is enough to get the message.
            Assert.Contains("  lblMessage: Please fill in all the fields.", phone.Do("tap btnLogin"));
        }

        [Fact]
        public void RecoveryLabelOpensRecoveryWhoseEmptyFieldShowsTheFillFieldsMessageAndWhoseBackReturns()
        {
            using var phone = new Phone();

            // A label has no click of its own, so the phone runs its TapGestureRecognizer commands
            // instead.
            Assert.StartsWith("[PasswordRecover]", phone.Do("tap lblPasswordRecover"));
            phone.Do("type companyEntry ACME");
            phone.Do("type emailEntry ana@acme.test");
            Assert.Contains("  errorMessageLabel: Please fill in all the fields.", phone.Do("tap btnLogin"));
            Assert.StartsWith("[Login]", phone.Do("tap imgBack"));
        }

        [Fact]
        public void UnreachableServerShowsTheConnectionErrorPageWhoseBackLeadsToSignIn()
        {
            using var phone = new Phone();

            // No Server fixture runs in this class, so the sign-in request cannot connect.
            var screen = phone.SignIn("ACME", "ana", "ana-pass");
            Assert.StartsWith("[Error]", screen);
            Assert.Contains("  imgConnError", screen);
            Assert.Contains("  lblErrorText: The server cannot be reached.", screen);
            Assert.StartsWith("[Login]", phone.Do("tap imgBack"));
        }

        [Fact]
        public void SpanishCultureGivesSpanishTexts()
        {
            // es_ES becomes the es-ES culture that the phone reports through ILocalize, so the app
            // picks its Spanish texts.
            using var phone = new Phone(lang: "es_ES.UTF-8");

            Assert.Contains("  btnLogin: Entrar", phone.Screen);
            Assert.Contains("  lblPasswordRecover: ¿Ha olvidado su contraseña?", phone.Screen);
        }
    }
}
