/*
 * Password recovery page where the user enters a company, a username and an email address. Sending
 * first checks that the checkUrl resource answers, then calls SessionHelper.ResetPassword and
 * shows the Message from the returned JSON. Each text-change handler recomputes canSend, so the
 * request goes out only when all three fields have text, and otherwise a fill-fields message
 * appears. While a request runs, a spinner takes the place of the send button. On success the
 * entry layout is swapped for the confirmation layout, and tapping the back image returns to
 * Login.
 */
using GesDocumentXamarin.Helpers;
using GesDocumentXamarin.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GesDocumentXamarin.Views
{
    public partial class PasswordRecover : ContentPage
    {
        /// <summary>
        /// Starts false, so tapping send before anything is typed only shows the fill-fields
        /// message.
        /// </summary>
        private bool canSend = false;

        public PasswordRecover()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            InitializeUI();
        }

        private async void OnClickSendButton(object sender, EventArgs e)
        {
            if (canSend)
            {
                StartIndicator();
                // Hides any earlier error before the new attempt.
                errorMessageLabel.IsVisible = false;

                if (await NetworkHelper.CheckOKResponseAsync(Application.Current.Resources["checkUrl"].ToString()))
                    OnGetResult(await SessionHelper.ResetPassword(companyEntry.Text, usernameEntry.Text, emailEntry.Text));
                else
                {
                    // On the reachable path OnGetResult stops the spinner; here it has to be
                    // stopped before the connection error is shown.
                    StopIndicator();
                    NavigationStackHelper.ShowConnectionError(AppResources.Generic_errorConnection);
                }
            }
            else
            {
                errorMessageLabel.IsVisible = true;
                errorMessageLabel.Text = AppResources.Generic_FillFields;
            }
        }

        private void btnBack_Clicked()
        {
            Application.Current.MainPage = new Login();
        }

        private void StartIndicator()
        {
            btnLogin.IsVisible = false;
            spinnerStackLayout.IsVisible = true;
        }

        private void StopIndicator()
        {
            btnLogin.IsVisible = true;
            spinnerStackLayout.IsVisible = false;
        }

        private void OnGetResult(Newtonsoft.Json.Linq.JObject response)
        {
            // Both branches stop the spinner. On failure the message is shown inline and the form
            // stays editable so the user can retry.
            if (!(bool)response["Result"])
            {
                errorMessageLabel.Text = response["Message"].ToString();
                errorMessageLabel.IsVisible = true;
                StopIndicator();
            }
            else
            {
                errorMessageLabel.IsVisible = false;
                StopIndicator();

                switchStackLayouts();
                successMessageLabel.Text = response["Message"].ToString();
                // StopIndicator has just made btnLogin visible again, so it is hidden here to
                // prevent a second send after success.
                btnLogin.IsVisible = false;
            }
        }

        private void switchStackLayouts()
        {
            // Toggles rather than sets each layout's visibility, so the swap works only if the
            // entry layout is visible and the confirmation layout hidden beforehand.
            passwordRestoredLayout.IsVisible = !passwordRestoredLayout.IsVisible;
            restoreDataStackLayout.IsVisible = !restoreDataStackLayout.IsVisible;
        }

        private void InitializeUI()
        {
            imgBack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => btnBack_Clicked())
            });
        }

        private void companyEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void usernameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void emailEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void Validate()
        {
            canSend = enableSend();
        }

        private bool enableSend()
        {
            // IsNullOrEmpty accepts whitespace, so a field containing just "  " counts as filled.
            if (!string.IsNullOrEmpty(emailEntry.Text) && !string.IsNullOrEmpty(usernameEntry.Text) && !string.IsNullOrEmpty(companyEntry.Text))
                return true;
            else
                return false;
        }
    }
}
