/*
 * Login page that gathers company, user and password, checks connectivity, and signs in through
 * SessionHelper. When built with a stored refresh token, it hides the form and tries to renew the
 * session instead. Either path ends in an OnGotResult overload, which on success saves the tokens
 * and moves to the main page, and otherwise clears stored settings and reports the error. The
 * canSend flag, recomputed by the three entries' TextChanged handlers, decides whether the login
 * button sends or asks for the missing fields.
 */
using GesDocumentXamarin.AuthenticationServiceReference;
using GesDocumentXamarin.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GesDocumentXamarin.Views
{
    public partial class Login : ContentPage
    {
        /// <summary>
        /// False until all three entries hold text; it is only updated by Validate, from the
        /// TextChanged handlers.
        /// </summary>
        bool canSend;

        public Login()
        {
            InitializeComponent();
            InitializeUI();
        }
        /// <summary>
        /// Shows errorMessage in the message label when showError is true, otherwise sets it but
        /// keeps it hidden.
        /// </summary>
        public Login(bool showError, string errorMessage)
        {
            InitializeComponent();
            InitializeUI();
            lblMessage.Text = errorMessage;
            lblMessage.IsVisible = showError;
        }

        /// <summary>
        /// Silent re-login path: only the spinner is shown while RefreshSession renews the session
        /// from the given token.
        /// </summary>
        public Login(string refreshToken)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            HideLoginControls();
            ShowLoading();
            StartIndicator();
            RefreshSession(refreshToken);
            StopIndicator();
        }
        private void HideLoginControls()
        {
            loginStackLayout.IsVisible = false;
            imgLogo.IsVisible = false;
            buttonStackLayout.IsVisible = false;
        }

        private void ShowLoading()
        {
            spinnerStackLayout.IsVisible = true;
        }

        /// <summary>
        /// Because this is async void, the constructor that calls it is not held up. The result
        /// goes to the static OnGotResult overload, which navigates away on success or shows a
        /// connection error.
        /// </summary>
        public async void RefreshSession(string refreshToken)
        {
            var refreshResult = await SessionHelper.RefreshSessionUserAsync(refreshToken);
            OnGotResult(refreshResult);
        }

        private void InitializeUI()
        {
            lblPasswordRecover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => OnlblPasswordRecoverClicked())
            });
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void OnlblPasswordRecoverClicked()
        {
           Navigation.PushModalAsync(new PasswordRecover());
        }

        public async void OnClickLoginButtonAsync(object sender, EventArgs e)
        {
            
            if (canSend)
            {
                
                StartIndicator();
                lblMessage.IsVisible = false;

                // The checkUrl endpoint is probed first so that an unreachable server gets the
                // connection error rather than an unauthorized message.
                if (await NetworkHelper.CheckOKResponseAsync(Application.Current.Resources["checkUrl"].ToString()))
                {
                    var authResult = await SessionHelper.RequestAuthorizationAsync(usernameEntry.Text, passwordEntry.Text, companyEntry.Text);
                    OnGotResult(authResult);
                    StopIndicator();
                }
                else
                {
                    StopIndicator();
                    NavigationStackHelper.ShowConnectionError(GesDocumentXamarin.Resources.AppResources.Generic_errorConnection);
                }
            }
            else
            {
                lblMessage.IsVisible = true;
                lblMessage.Text = GesDocumentXamarin.Resources.AppResources.Generic_FillFields;
            }
        }

        private void StartIndicator()
        {
            lblMessage.IsVisible = false;
            btnLogin.IsVisible = false;
            spinnerStackLayout.IsVisible = true;
        }

        private void StopIndicator()
        {
            btnLogin.IsVisible = true;
            spinnerStackLayout.IsVisible = false;
        }

        /// <summary>
        /// Statuses other than Locked, Failure and Banned leave the label text as it was but still
        /// make it visible.
        /// </summary>
        private void OnGotResult(AuthenticationResult e)
        {
            if (e.Status == AuthenticationStatus.Success)
            {
                NavigationStackHelper.SaveSettingsAndGoToMainPage(e.AuthToken, e.RefreshToken);
            }
            else
            {
                SettingsHelper.ClearSettings();
                if (e.Status == AuthenticationStatus.Locked)
                {
                    lblMessage.Text = GesDocumentXamarin.Resources.AppResources.UsuarioEstaBloqueadoERROR; 
                }
                else if (e.Status == AuthenticationStatus.Failure)
                {
                    lblMessage.Text = GesDocumentXamarin.Resources.AppResources.AccessoNoAutorizadoERROR;
                }
                else if (e.Status == AuthenticationStatus.Banned)
                {
                    lblMessage.Text = GesDocumentXamarin.Resources.AppResources.UsuarioRevocadoERROR;
                }
                lblMessage.IsVisible = true;
            }
        }

        /// <summary>
        /// Unlike the sign-in overload, any failed refresh is reported as a connection error, since
        /// the refresh result carries no status.
        /// </summary>
        private static void OnGotResult(RefreshmentResult e)
        {
            if (e.HasSucceeded)
            {
                NavigationStackHelper.SaveSettingsAndGoToMainPage(e.AuthToken, e.RefreshToken);
            }
            else
            {
                SettingsHelper.ClearSettings();
                NavigationStackHelper.ShowConnectionError(GesDocumentXamarin.Resources.AppResources.Generic_errorConnection);
            }
        }


        private void companyEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void usernameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void passwordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void Validate()
        {
            canSend = enableSend();
        }

        /// <summary>
        /// Example: company and user filled but password empty gives false, so the button shows the
        /// fill-fields message.
        /// </summary>
        private bool enableSend()
        {
            return !string.IsNullOrEmpty(passwordEntry.Text) && !string.IsNullOrEmpty(usernameEntry.Text) && !string.IsNullOrEmpty(companyEntry.Text);
        }


    }
}
