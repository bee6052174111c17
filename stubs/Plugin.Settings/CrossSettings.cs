// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the settings the app calls, kept in a small file.
using System;
using System.Collections.Generic;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        /// <summary>
        /// This stub keeps settings in a text file under the local application data folder, while
        /// Plugin.Settings keeps them in each platform's own preferences store, such as
        /// SharedPreferences on Android or NSUserDefaults on iOS.
        /// </summary>
        static readonly Lazy<ISettings> current = new Lazy<ISettings>(() => new FileSettings(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                "Plugin.Settings", "settings.txt")));

        public static ISettings Current => current.Value;
    }

    /// <summary>
    /// One "key=value" line per setting, read once and written back on each change.
    /// </summary>
    class FileSettings : ISettings
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public FileSettings(string path)
        {
            this.path = path;
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                        values[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            return int.TryParse(GetValueOrDefault(key, null), out int value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (values)
            {
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var lines = new List<string>();
                foreach (var pair in values)
                    lines.Add(pair.Key + "=" + pair.Value);
                File.WriteAllLines(path, lines);
            }
            return true;
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            return AddOrUpdateValue(key, value.ToString());
        }
    }
}
