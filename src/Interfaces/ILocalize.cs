/*
 * Platform service that reports the device culture and sets the culture the app runs under.
 */
using System.Globalization;

namespace GesDocumentXamarin
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
