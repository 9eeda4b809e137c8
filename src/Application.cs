/*
 * Boots the Xamarin.Forms app: the constructor sets a placeholder page and, on iOS or Android,
 * applies the device culture to resources. On start, it clears settings on a first-ever launch,
 * closes the app if the device reports a jailbreak, loads stored tokens into the static cred, then
 * opens Login.
 */
using System;

using GesDocumentXamarin.Helpers;
using GesDocumentXamarin.Interfaces;
using GesDocumentXamarin.Models;
using GesDocumentXamarin.Resources;
using GesDocumentXamarin.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GesDocumentXamarin
{
	public partial class Application : Xamarin.Forms.Application
	{
		/// <summary>
		/// Set by GetTokens in OnStart; HasTokensCached dereferences it, so it must be assigned
		/// first.
		/// </summary>
		public static CredentialsModel cred { get; set; }
		public static string lastUrl { get; set; }
		public Application()
		{
			// Placeholder page until TryLogin replaces it in OnStart.
			MainPage = new Page();
			InitializeComponent();

			SetResourcesCulture();

		}

		private void SetResourcesCulture()
		{
			if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
			{
				var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
				AppResources.Culture = culture;
				DependencyService.Get<ILocalize>().SetLocale(culture);
			}
		}

		private void GetTokens()
		{
			cred = new CredentialsModel();
			cred.authToken = SettingsHelper.AuthorizationToken;
			cred.refreshToken = SettingsHelper.RefreshSessionToken;
		}

		protected override void OnStart()
		{
			// Runs before GetTokens, so a first launch reads tokens only after ClearSettings.
			if (VersionTracking.IsFirstLaunchEver)
			{
				SettingsHelper.ClearSettings();
			}

			CheckForUnsecureDevice();
			GetTokens();
			TryLogin();
		}

		private void CheckForUnsecureDevice()
		{
			if (DependencyService.Resolve<IHardwareSecurity>().IsJailBreaked())
			{
				DependencyService.Resolve<ICloseApplication>().Close();
			}
		}

		private void TryLogin()
		{
			try
			{
				if (HasTokensCached())
				{
					MainPage = new NavigationPage(new Login(SettingsHelper.RefreshSessionToken));
				}
				else
				{
					MainPage = new NavigationPage(new Login());
				}
			}
			catch (Exception ex)
			{
				// Shows the inner exception when one exists, otherwise the exception itself.
				NavigationStackHelper.ShowError((ex.InnerException ?? ex).ToString());
			}

		}

		private bool HasTokensCached()
		{
			// Both tokens must be non-empty; if either is null or empty, Login opens without a
			// refresh token.
			return !string.IsNullOrEmpty(cred.refreshToken) && !string.IsNullOrEmpty(cred.authToken);
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}
	}
}
