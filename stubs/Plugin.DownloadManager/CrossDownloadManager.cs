// Stands in for Xam.Plugins.DownloadManager, which no registry here serves: CrossDownloadManager.Current
// with the two members that NetworkHelper calls. Start downloads the URL with HttpClient into the
// Downloads folder of the phone's data folder, under the file name that the URL ends with.
using System;
using System.IO;
using System.Net.Http;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public interface IDownloadFile
    {
        string Url { get; }
    }

    public interface IDownloadManager
    {
        IDownloadFile CreateDownloadFile(string url);

        void Start(IDownloadFile file, bool mobileNetworkAllowed);
    }
}

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        public static IDownloadManager Current { get; } = new HttpDownloadManager();
    }

    class HttpDownloadManager : IDownloadManager
    {
        class DownloadFile : IDownloadFile
        {
            public string Url { get; set; }
        }

        public IDownloadFile CreateDownloadFile(string url)
        {
            return new DownloadFile { Url = url };
        }

        public void Start(IDownloadFile file, bool mobileNetworkAllowed)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GesDocumentXamarin", "Downloads");
            Directory.CreateDirectory(folder);
            using (var client = new HttpClient())
            {
                File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(new Uri(file.Url).LocalPath)), client.GetByteArrayAsync(file.Url).Result);
            }
        }
    }
}
