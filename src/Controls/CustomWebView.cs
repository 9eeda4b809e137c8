/*
 * Subclasses the Xamarin.Forms WebView without adding any members or behavior.
 */
using Xamarin.Forms;

namespace GesDocumentXamarin.Controls
{
    public class CustomWebView : WebView
    {
        public CustomWebView() { }
    }
}
