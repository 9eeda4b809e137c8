/*
 * Provides two independent network helpers. The first makes a GET probe that reports whether a URL
 * answers 200 OK. The second starts a file download through the cross-platform download manager.
 */
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GesDocumentXamarin.Helpers
{
    public static class NetworkHelper
    {
        public static async Task<bool> CheckOKResponseAsync(string url)
        {
            try
            {
                // Each probe creates and disposes its own HttpClient and response. Any status
                // other than OK, such as 404 or 500, yields false.
                using (var httpClient = new HttpClient())
                using (var response = await httpClient.GetAsync(url))
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch 
            {
                // Any exception, such as a malformed URL, no network or a timeout, is swallowed
                // and reported as false.
                return false;
            }
        }

        public static void DownloadFile(string siteURL)
        {
            var manager = CrossDownloadManager.Current;

            var file = manager.CreateDownloadFile(siteURL);

            // Starts the download and returns without waiting for it to finish.
            manager.Start(file, true);
        }
    }
}
