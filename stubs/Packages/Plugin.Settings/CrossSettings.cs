// Stand-in for Plugin.Settings (Xam.Plugins.Settings): string settings kept in a JSON file in the app's data folder.
using System.Collections.Generic;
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
        static Dictionary<string, string> Load(string fileName) => JsonValuesFile.Load(fileName ?? "Settings");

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
            JsonValuesFile.Save(fileName ?? "Settings", values);
        }
    }
}
