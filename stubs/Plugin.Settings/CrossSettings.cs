// Stands in for Xam.Plugins.Settings, which no registry here serves: CrossSettings.Current with the
// two ISettings members that the app calls. Each value is kept in a file of its own in the phone's
// data folder, so that it lasts from one run to the next.
using System;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static string PathOf(string key)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GesDocumentXamarin", "settings", key);
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            File.WriteAllText(PathOf(key), value);
            return true;
        }
    }
}
