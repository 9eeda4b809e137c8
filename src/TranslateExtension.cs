/*
 * XAML markup extension that looks up its Text key in the app's resource strings and returns the
 * localized text.
 */
namespace GesDocumentXamarin
{
    using System;
    using System.Reflection;
    using System.Resources;
    using Xamarin.Forms.Xaml;
    using System.Globalization;
    using Xamarin.Forms;

    [ContentProperty("Text")]
    public class TranslateExtension:IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "GesDocumentXamarin.Resources.AppResources";

        public TranslateExtension ()
        {
            if (Device.RuntimePlatform != "iOS" && Device.RuntimePlatform != "Android") return;
            // Only on iOS and Android is the culture taken from the platform ILocalize service;
            // elsewhere ci stays null, and ResourceManager then uses the current UI culture.
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key returns an empty string, since ResourceManager throws on a null name.
            if (Text == null)
                return "";
            
            var translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
    }
}
