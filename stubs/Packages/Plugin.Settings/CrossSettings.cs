// Stand-in for Plugin.Settings (Xam.Plugins.Settings): string settings kept in a JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool Contains(string key, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        void AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    class SettingsImplementation : ISettings
    {
        static string FilePath(string fileName)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(folder, (fileName ?? "Settings") + ".json");
        }

        static Dictionary<string, string> Load(string fileName)
        {
            var path = FilePath(fileName);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public bool Contains(string key, string fileName = null)
        {
            return Load(fileName).ContainsKey(key);
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return Load(fileName).TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void AddOrUpdateValue(string key, string value, string fileName = null)
        {
            var values = Load(fileName);
            values[key] = value;
            File.WriteAllText(FilePath(fileName), JsonSerializer.Serialize(values));
        }
    }
}
