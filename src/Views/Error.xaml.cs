/*
 * Full-screen error page with no navigation bar that shows a message and one of two icons, and
 * sends the user elsewhere when the back image is tapped. The constructor's flag picks the icon
 * and also decides where back leads: the Login page for connection errors, otherwise a MainPage
 * opened at the homeUrl application resource.
 */
using GesDocumentXamarin.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GesDocumentXamarin.Views
{
    public partial class Error : ContentPage
    {
        private bool isConnectionError;

        /// <summary>
        /// With this constructor isConnectionError stays false, so back leads to MainPage, and
        /// neither icon's visibility is set here.
        /// </summary>
        public Error()
		{
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            initUI();
        }

        public Error(bool isConnectionError, string message)
        {
            this.isConnectionError = isConnectionError;
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // initUI must follow InitializeComponent, because imgBack is only created there.
            initUI();
            lblErrorText.Text = message;

            if (isConnectionError)
                showConnectionError();
            else
                showError();
        }

        private void initUI()
        {
            imgBack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => btnBack_Clicked())
            });
        }

        private void showConnectionError()
        {
            imgConnError.IsVisible = true;
            imgError.IsVisible = false;
        }

        private void showError()
        {
            imgConnError.IsVisible = false;
            imgError.IsVisible = true;
        }

        private void btnBack_Clicked()
        {
            // Back replaces Application.Current.MainPage outright rather than popping a navigation
            // stack, so this error page is discarded.
            if (isConnectionError)
                Application.Current.MainPage = new Login();
            else
                Application.Current.MainPage = new MainPage(Application.Current.Resources["homeUrl"].ToString());
        }
    }
}
