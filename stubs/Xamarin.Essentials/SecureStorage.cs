// Stands in for the two Xamarin.Essentials classes that the app uses, whose served package only
// throws off a phone. SecureStorage keeps each value in a file of its own in the phone's data
// folder; its tasks are complete when returned, as SettingsHelper blocks on reads and writes.
// VersionTracking.IsFirstLaunchEver is true until the app has been started once on
// this phone, which a marker file records.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string PathOf(string key)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GesDocumentXamarin", "securestorage", key);
        }

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);
        }

        public static Task SetAsync(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            File.WriteAllText(PathOf(key), value);
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        public static bool IsFirstLaunchEver { get; } = Launch();

        static bool Launch()
        {
            var marker = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GesDocumentXamarin", "launched");
            if (File.Exists(marker))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(marker));
            File.WriteAllText(marker, string.Empty);
            return true;
        }
    }
}
