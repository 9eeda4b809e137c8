/*
 * Hosts the web app in a WebView and steers its navigation. Logout, login and error URLs are
 * intercepted and turned into native logout, token refresh or an error screen. Each navigation
 * shows a loading overlay that WebOnEndNavigating removes, and decides whether the top back bar
 * appears. Session actions use the refresh token stored in SettingsHelper and hand off to
 * NavigationStackHelper, which moves to a new main page or the login page.
 */
using GesDocumentXamarin.AuthenticationServiceReference;
using GesDocumentXamarin.Helpers;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GesDocumentXamarin.Views
{
	public partial class MainPage : ContentPage
	{
		public MainPage(string uri)
		{
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
			InitializeUI(uri);
		}

		private void InitializeUI(string uri)
		{
            ShowLoading();
            
            webView.Source = uri;
            imgBack.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => btnBack_Clicked())
            });

            imgBackTop.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => btnBackTop_Clicked())
            });

            // The bottom back image and its spacer are only shown on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                boxView.IsVisible = true;
                imgBack.IsVisible = true;
                iOSMargin.IsVisible = true;
            }
        }

        private void ShowLoading()
        {
            overlayBoxView.IsVisible = true;
            loadingIndicator.IsVisible = true;
        }

        private void HideLoading()
        {
            overlayBoxView.IsVisible = false;
            loadingIndicator.IsVisible = false;
        }

        public async void WebOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            ShowLoading();

                // Matching is done on the lower-cased URL. A URL containing "mobilelogout" is
                // cancelled and logs the user out; any other URL with "logout" is cancelled and
                // the session is refreshed.
                if (e.Url.ToLower().Contains("logout") )
                { 
                    if (e.Url.ToLower().Contains("mobilelogout"))
                    {
                        e.Cancel = true;
                        await PerformLogout(e);
                    }
                    else
                    {
                        await PerformRefresh(e);
                    }
                }
                else if (e.Url.ToLower().Contains(Application.Current.Resources["errorQueryString"].ToString().ToLower()))
                {
                    // A URL holding the errorQueryString resource text is cancelled and replaced
                    // by the native error screen.
                    e.Cancel = true;
                    NavigationStackHelper.ShowError(GesDocumentXamarin.Resources.AppResources.Generic_errorScreenText);
                }
                // Server login and forgot-password pages are never shown in the WebView; a silent
                // refresh runs instead.
                if (e.Url.ToLower().Contains("/authentication/login") || e.Url.ToLower().Contains("/authentication/forgotpasswordform"))
                {
                    e.Cancel = true;
                    await PerformRefresh(e);
                }
            imgBackTop.IsVisible = ShouldShowBackBar(e.Url.ToLower());
        }
        
        /// <summary>
        /// Returns true when the URL's host does not contain the hostId resource, so the top back
        /// bar appears only while browsing outside the app's own site.
        /// </summary>
        private bool ShouldShowBackBar(string url)
        {
            Uri.TryCreate(url, UriKind.Absolute, out var absoluteUri);
            return !absoluteUri.Host.Contains(Application.Current.Resources["hostId"].ToString());
        }
        public void WebOnEndNavigating(object sender, WebNavigatedEventArgs e)
        { 
            webViewLayout.IsVisible = true;
            HideLoading();
        }
        /// <summary>
        /// Cancel is set before the first await, while the navigating handler is still running
        /// synchronously, so the WebView sees it.
        /// </summary>
        private static async Task PerformRefresh(WebNavigatingEventArgs e)
        {
            e.Cancel = true;
            var refreshResult = await SessionHelper.RefreshSessionUserAsync(SettingsHelper.RefreshSessionToken);
            OnGotResult(refreshResult);
        }

        private static async Task PerformLogout(WebNavigatingEventArgs e)
        {
            e.Cancel = true;
            var logoutResult = await SessionHelper.LogoutSessionUserAsync(SettingsHelper.RefreshSessionToken);
            OnLogoutResult(logoutResult);
        }

        /// <summary>
        /// The logout result is not inspected: the user always lands on the login page with no
        /// error shown.
        /// </summary>
        private static void OnLogoutResult(LogoutResult e)
        {
            NavigationStackHelper.ClearSettingsAndGoToLogin(false, string.Empty);
        }

        /// <summary>
        /// A failed refresh clears the stored data and returns to login, as a logout does.
        /// </summary>
        private static void OnGotResult(RefreshmentResult e)
        {
            if (e.HasSucceeded)
                NavigationStackHelper.SaveSettingsAndGoToMainPage(e.AuthToken, e.RefreshToken);
            else
                NavigationStackHelper.ClearSettingsAndGoToLogin(false, string.Empty);

        }

        private void btnBack_Clicked()
        {
            webView.GoBack();
        }
        /// <summary>
        /// Resets the WebView to the homeUrl resource rather than stepping back through history.
        /// </summary>
        private void btnBackTop_Clicked()
        {
            ShowLoading();
            imgBackTop.IsVisible = false;
            webView.Source = Application.Current.Resources["homeUrl"].ToString();
        }
    }
}
