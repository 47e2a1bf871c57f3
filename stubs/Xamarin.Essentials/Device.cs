// Stand-in for Xamarin.Essentials 1.8.1 (same public signatures, loaded in its place at run time):
// device facts, app folders, preferences and network state of a phone simulated on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// These are fixed text here, not the phone's real model and maker.
        /// </summary>
        public static string Model => "Phone stand-in";

        public static string Manufacturer => "Stand-in";

        public static string VersionString => Environment.OSVersion.VersionString;
    }

    public static class FileSystem
    {
        private static string _appDataDirectory = Path.Combine(Path.GetTempPath(), "bridelor-phone", "data");
        private static string _cacheDirectory = Path.Combine(Path.GetTempPath(), "bridelor-phone", "cache");

        /// <summary>
        /// Settable here, while in Xamarin.Essentials it is read-only and set by the platform.
        /// </summary>
        public static string AppDataDirectory
        {
            get => Created(_appDataDirectory);
            set => _appDataDirectory = value;
        }

        public static string CacheDirectory
        {
            get => Created(_cacheDirectory);
            set => _cacheDirectory = value;
        }

        private static string Created(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>Kept as escaped key=value lines in preferences.txt in AppDataDirectory, read on each call.</summary>
    public static class Preferences
    {
        private static readonly object _lock = new object();

        public static string Get(string key, string defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Get(key, null), out var value) ? value : defaultValue;

        public static void Set(string key, string value) => Change(d =>
        {
            if (value == null)
            {
                d.Remove(key);
            }
            else
            {
                d[key] = value;
            }
        });

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Remove(string key) => Change(d => d.Remove(key));

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.txt");

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(kv => Uri.UnescapeDataString(kv[0]), kv => Uri.UnescapeDataString(kv[1]))
                : new Dictionary<string, string>();
        }

        private static void Change(Action<Dictionary<string, string>> change)
        {
            lock (_lock)
            {
                var values = Load();
                change(values);
                File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
            }
        }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Settable here, with no ConnectivityChanged event, unlike Xamarin.Essentials, where it is
        /// read-only and follows the device's network.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet,
    }
}
